// Stand-in for the PdfLrf page renderer, written from this program's calls. It hands the work on
// to mupdf-tools: each call runs `mutool run` with the script below on the file it is given.
// Page sizes, the outline and the last search are kept for the open file until close().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BookBrowser
{
    /// <summary>
    /// A match: its page and its box's left, top and right in pixels of the last render.
    /// </summary>
    public struct SearchResult
    {
        public int page;
        public int left;
        public int top;
        public int right;

        public void Clear()
        {
            page = 0;
        }

        public bool IsValid()
        {
            return page > 0;
        }
    }

    public class PdfLrf
    {
        public enum TaskType { kPage, kPage2 }

        // Pages are numbered from 1 in the arguments and the output. A render's matrix scales,
        // rotates and then moves the page so that its top left corner is pixel (0, 0).
        const string Script = @"
// This MuJS turns a string with a leading minus into NaN, so such numbers are read by hand.
var args = scriptArgs.map(function (s) { return s[0] == '-' ? -s.slice(1) : s; }), doc = new Document(args[1]);
function apply(m, p) { return [p[0] * m[0] + p[1] * m[2] + m[4], p[0] * m[1] + p[1] * m[3] + m[5]]; }
function invert(m) {
  var d = m[0] * m[3] - m[1] * m[2];
  return [m[3] / d, -m[1] / d, -m[2] / d, m[0] / d, (m[2] * m[5] - m[3] * m[4]) / d, (m[1] * m[4] - m[0] * m[5]) / d];
}
function matrix(page, scale, rotate) {
  var m = Concat(Scale(scale, scale), Rotate(rotate)), b = page.bound();
  var corners = [[b[0], b[1]], [b[2], b[1]], [b[0], b[3]], [b[2], b[3]]].map(function (p) { return apply(m, p); });
  m[4] -= Math.floor(Math.min.apply(null, corners.map(function (p) { return p[0]; })));
  m[5] -= Math.floor(Math.min.apply(null, corners.map(function (p) { return p[1]; })));
  return m;
}
// The page's text, a line of output for each of its lines; with a rectangle r, only the
// characters whose boxes have their middle inside it.
function text(page, r) {
  var lines = [], line;
  page.toStructuredText().walk({
    beginLine: function () { line = ''; },
    onChar: function (c, origin, font, size, q) {
      var x = (q[0] + q[2] + q[4] + q[6]) / 4, y = (q[1] + q[3] + q[5] + q[7]) / 4;
      if (!r || (x >= r[0] && y >= r[1] && x <= r[2] && y <= r[3]))
        line += c;
    },
    endLine: function () { if (line) lines.push(line); }
  });
  return lines.join('\n');
}
function outline(items, level) {
  items.forEach(function (o) {
    print(level + '\t' + (o.uri ? doc.resolveLink(o.uri).page + 1 : 0) + '\t' + o.title);
    if (o.down) outline(o.down, level + 1);
  });
}
if (args[0] == 'open') {
  print(doc.countPages());
  outline(doc.loadOutline() || [], 0);
} else if (args[0] == 'render') {
  var page = doc.loadPage(args[2] - 1), rotate = +args[6], b = page.bound();
  var w = b[2] - b[0], h = b[3] - b[1], fits = [];
  if (rotate % 180) { w = b[3] - b[1]; h = b[2] - b[0]; }
  if (+args[3] > 0) fits.push(args[3] / w);
  if (+args[4] > 0) fits.push(args[4] / h);
  var scale = (fits.length ? Math.min.apply(null, fits) : 1) * args[5];
  page.toPixmap(matrix(page, scale, rotate), DeviceRGB, false).saveAsPNG(args[7]);
  print(scale);
} else if (args[0] == 'text') {
  for (var i = +args[2]; i <= +args[3]; i++) print(text(doc.loadPage(i - 1)));
} else if (args[0] == 'select') {
  var page = doc.loadPage(args[2] - 1), m = invert(matrix(page, +args[3], +args[4]));
  var a = apply(m, [+args[5], +args[6]]), b = apply(m, [+args[7], +args[8]]);
  print(text(page, [Math.min(a[0], b[0]), Math.min(a[1], b[1]), Math.max(a[0], b[0]), Math.max(a[1], b[1])]));
} else if (args[0] == 'search') {
  for (var i = 0; i < doc.countPages(); i++) {
    var page = doc.loadPage(i), m = matrix(page, +args[2], +args[3]);
    page.search(args[4]).forEach(function (hit) {
      var q = hit[0], p = [apply(m, [q[0], q[1]]), apply(m, [q[2], q[3]]), apply(m, [q[4], q[5]]), apply(m, [q[6], q[7]])];
      var xs = p.map(function (c) { return c[0]; }), ys = p.map(function (c) { return c[1]; });
      print((i + 1) + '\t' + Math.min.apply(null, xs) + '\t' + Math.min.apply(null, ys) + '\t' + Math.max.apply(null, xs));
    });
  }
}
";
        static string s_scriptPath;

        readonly object m_lock = new object();
        Task m_queue = Task.FromResult(0);
        string m_error = "";
        string m_filename;
        int m_numPages;
        List<string[]> m_toc = new List<string[]>();
        double m_scale = 1;
        int m_rotate;
        int m_findIndex = -1;

        /// <summary>
        /// The error of the last call, or an empty string when it went well.
        /// </summary>
        public string get_error_string()
        {
            return m_error;
        }

        /// <summary>
        /// The page count, or -1 when the file cannot be opened.
        /// </summary>
        public int grab_numpages(string filename)
        {
            return Open(filename) ? m_numPages : -1;
        }

        public int grab_num_tocentries(string filename)
        {
            return Open(filename) ? m_toc.Count : 0;
        }

        public void grab_tocentry(string filename, int index, out string title, out int page, out int level)
        {
            Open(filename);
            string[] entry = m_toc[index];
            level = int.Parse(entry[0]);
            page = int.Parse(entry[1]);
            title = entry[2];
        }

        /// <summary>
        /// Renders on a worker thread, one request after another, and calls back with the page's
        /// bitmap (null on failure), its number and the milliseconds it took. A positive width or
        /// height is fitted, a negative one left free, and zoom multiplies the result; kPage2 also
        /// renders the next page, with a callback of its own.
        /// </summary>
        public void queue_page(string filename, int page, int width, int height, float zoom, int rotate, TaskType tasktype, Action<Bitmap, int, int> callback)
        {
            m_queue = m_queue.ContinueWith(previous =>
            {
                int last = tasktype == TaskType.kPage2 && page < grab_numpages(filename) ? page + 1 : page;
                for (int p = page; p <= last; p++)
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    Bitmap bitmap = Render(filename, p, width, height, zoom, rotate);
                    callback(bitmap, p, (int)watch.ElapsedMilliseconds);
                }
            });
        }

        Bitmap Render(string filename, int page, int width, int height, float zoom, int rotate)
        {
            lock (m_lock)
            {
                string png = Path.GetTempFileName();
                try
                {
                    string scale = Open(filename) ? Run("render", filename, page, width, height, zoom, rotate, png) : null;
                    if (scale == null)
                        return null;
                    m_scale = double.Parse(scale, CultureInfo.InvariantCulture);
                    m_rotate = rotate;
                    return new Bitmap(new MemoryStream(File.ReadAllBytes(png)));
                }
                finally
                {
                    File.Delete(png);
                }
            }
        }

        public string grab_text(string filename, int from, int to)
        {
            return (Open(filename) ? Run("text", filename, from, to) : null) ?? "";
        }

        /// <summary>
        /// The text inside the rectangle between two points given in pixels of the page's last
        /// render, a line of output for each line of the page.
        /// </summary>
        public string grab_text_selection(string filename, int page, int x0, int y0, int x1, int y1)
        {
            lock (m_lock)
                return (Open(filename) ? Run("select", filename, page, m_scale, m_rotate, x0, y0, x1, y1) : null) ?? "";
        }

        /// <summary>
        /// The first match on that page or after it.
        /// </summary>
        public bool find_text(string filename, int page, string text, out SearchResult result)
        {
            List<SearchResult> matches = Search(filename, text);
            m_findIndex = matches.FindIndex(m => m.page >= page);
            return GetMatch(matches, out result);
        }

        /// <summary>
        /// The match after, or before, the last one found; a step that finds nothing keeps the
        /// last one.
        /// </summary>
        public bool find_next(string filename, string text, bool forward, out SearchResult result)
        {
            List<SearchResult> matches = Search(filename, text);
            int last = m_findIndex;
            if (m_findIndex >= 0)
                m_findIndex += forward ? 1 : -1;
            if (GetMatch(matches, out result))
                return true;
            m_findIndex = last;
            return false;
        }

        bool GetMatch(List<SearchResult> matches, out SearchResult result)
        {
            bool found = m_findIndex >= 0 && m_findIndex < matches.Count;
            result = found ? matches[m_findIndex] : new SearchResult();
            if (!found)
                m_findIndex = -1;
            return found;
        }

        List<SearchResult> Search(string filename, string text)
        {
            lock (m_lock)
            {
                string output = Open(filename) ? Run("search", filename, m_scale, m_rotate, text) : null;
                return Lines(output).Select(line => line.Split('\t').Select(v => (int)double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                    .Select(v => new SearchResult { page = v[0], left = v[1], top = v[2], right = v[3] }).ToList();
            }
        }

        /// <summary>
        /// Help file pages are not served: this renderer opens no help files.
        /// </summary>
        public string grab_url(string filename, int page, int x, int y)
        {
            m_error = "No help file pages for " + filename + ": help files are not supported";
            return "";
        }

        /// <summary>
        /// Forgets the open file; the next call opens it again.
        /// </summary>
        public void close()
        {
            lock (m_lock)
            {
                m_filename = null;
                m_toc.Clear();
                m_findIndex = -1;
            }
        }

        bool Open(string filename)
        {
            lock (m_lock)
            {
                m_error = "";
                if (filename == m_filename)
                    return true;
                string output = Run("open", filename);
                if (output == null)
                    return false;
                string[] lines = Lines(output);
                m_numPages = int.Parse(lines[0]);
                m_toc = lines.Skip(1).Select(line => line.Split(new[] { '\t' }, 3)).ToList();
                m_filename = filename;
                m_findIndex = -1;
                return true;
            }
        }

        static string[] Lines(string output)
        {
            return (output ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Runs the script with these arguments; its output, or null with the error kept.
        /// </summary>
        string Run(params object[] args)
        {
            if (s_scriptPath == null)
            {
                s_scriptPath = Path.Combine(Path.GetTempPath(), "pdflrf-" + Process.GetCurrentProcess().Id + ".js");
                File.WriteAllText(s_scriptPath, Script);
            }
            string arguments = string.Join(" ", new object[] { "run", s_scriptPath }.Concat(args)
                .Select(a => "\"" + Convert.ToString(a, CultureInfo.InvariantCulture).Replace("\"", "\\\"") + "\""));
            ProcessStartInfo start = new ProcessStartInfo("mutool", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            using (Process process = Process.Start(start))
            {
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode == 0)
                    return output;
                m_error = error.Result.Split('\n').Where(line => line.StartsWith("Error: ")).Select(line => line.Substring(7)).FirstOrDefault() ?? error.Result.Trim();
                return null;
            }
        }
    }
}
