/*
 * Exercises the preview pane of a running MainForm against a five-page sample PDF. It covers
 * rendering, outline, page history, search, zoom and fit styles, page layouts, rotation, docking,
 * keys, mouse, context menu, drag and drop and error handling. WithSample copies the sample into a
 * fresh folder and opens it at page 1. Rendered wraps any step that should draw, and asserts that
 * afterwards a page image is present and the renderer's m_queue task has completed. Page reads the
 * current page from the scroll bar, Param reads display settings by name, and Drawn turns the page
 * image into text so two renders can be compared with Assert.Equal.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace BookBrowser.Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// Starts the program with a copy of the sample (5 pages, a two-level outline) shown in
        /// the preview at page 1.
        /// </summary>
        static void WithSample(Action<MainForm, PreviewControl, string> test)
        {
            // A copy in its own folder lets tests write beside it, as with other.pdf, without
            // touching Data/sample.pdf.
            string file = Path.Combine(Ui.TempFolder(), "sample.pdf");
            File.Copy("Data/sample.pdf", file);
            Ui.WithApp(form =>
            {
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                // The test body starts only after page 1 has rendered.
                Rendered(preview, () => preview.SetFileToPreview(file, 1));
                test(form, preview, file);
            });
        }

        /// <summary>
        /// Does the action and waits for the pages it renders.
        /// </summary>
        static void Rendered(PreviewControl preview, Action action)
        {
            // Resetting pageImage before the action means the check below can only pass for an
            // image drawn after the action; m_queue must also be complete, so no render is still
            // pending.
            Ui.Set(preview, "pageImage", null);
            action();
            PdfLrf renderer = Ui.Get<MainForm>(preview, "form").pdflrf;
            Assert.True(Ui.Pump(() => Ui.Get<Bitmap>(preview, "pageImage") != null && Ui.Get<Task>(renderer, "m_queue").IsCompleted), "no page rendered");
            Ui.Pump(60);
        }

        /// <summary>
        /// The page image the renderer handed back last, as PNG data.
        /// </summary>
        static string Drawn(PreviewControl preview)
        {
            using (MemoryStream png = new MemoryStream())
            {
                // Encoding the drawn bitmap as PNG and then base64 makes pixel comparison a string
                // comparison.
                Ui.Get<Bitmap>(preview, "pageImage").Save(png, ImageFormat.Png);
                return Convert.ToBase64String(png.ToArray());
            }
        }

        static void AssertFits(PreviewControl preview, int parts)
        {
            Bitmap page = Ui.Get<Bitmap>(preview, "pageImage");
            Size box = Ui.Get<PictureBox>(preview, "previewBox").Size;
            // The page, repeated parts times side by side, must fit the box and fill it in one
            // direction: within parts pixels across, or within one pixel down. For example, an 800
            // by 600 box with parts 2 passes for a 399 by 560 page (798 reaches 798) but fails for
            // 390 by 560 (780 too narrow and 560 too short).
            Assert.True(page.Width * parts <= box.Width && page.Height <= box.Height && (page.Width * parts >= box.Width - parts || page.Height >= box.Height - 1), page.Size + " in " + box);
        }

        static int Page(PreviewControl preview)
        {
            // The scroll bar value is the current page; the tests treat it as 1-based, from 1 at
            // Home to 5 at End.
            return Ui.Get<VScrollBar>(preview, "vScrollBar1").Value;
        }

        static object Param(PreviewControl preview, string name)
        {
            object display = Ui.Get<object>(preview, "m_displayParams");
            // The display parameters are read by property name through reflection; a wrong name
            // gives a null PropertyInfo and throws.
            return display.GetType().GetProperty(name).GetValue(display);
        }

        static void Click(PreviewControl preview, string button)
        {
            Ui.Get<ToolStripButton>(preview, button).PerformClick();
            Ui.Pump(60);
        }

        static void Key(PreviewControl preview, Keys keys)
        {
            // The keys reach the preview's command-key processing directly, with a message on the
            // preview's handle.
            Ui.Call(preview, "ProcessCmdKey", Message.Create(preview.Handle, 256, IntPtr.Zero, IntPtr.Zero), keys);
            Ui.Pump(60);
        }

        static void Menu(PreviewControl preview, params string[] path)
        {
            ToolStripItemCollection items = preview.ContextMenuStrip.Items;
            // Items are found by their text, one or two levels deep; First throws if a text is
            // missing.
            ToolStripItem item = items.Cast<ToolStripItem>().First(i => i.Text == path[0]);
            if (path.Length > 1)
                item = ((ToolStripMenuItem)item).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == path[1]);
            item.PerformClick();
            Ui.Pump(60);
        }

        static string Log(MainForm form)
        {
            return Ui.Get<TextBox>(form, "m_logBox").Text;
        }

        [Fact]
        public void ADocumentRendersWithItsPageCountAndOutlineAndAnOutlineEntryGoesToItsPage()
        {
            WithSample((form, preview, file) =>
            {
                form.appSettings.PdfHandler = PdfHandlerEnum.PdfTron;
                Bitmap page = Ui.Get<Bitmap>(preview, "pageImage");
                // A portrait shape and a light centre pixel (red above 200) show that a page was
                // drawn.
                Assert.True(page.Height > page.Width && page.GetPixel(page.Width / 2, page.Height / 2).R > 200);
                // The vertical scroll bar's Maximum equals the page count, 5.
                Assert.Equal(5, Ui.Get<VScrollBar>(preview, "vScrollBar1").Maximum);
                Assert.Equal("sample.pdf", preview.TabText);

                TreeView toc = Ui.Get<TreeView>(preview, "tocTreeView");
                // Outline titles keep an ampersand as plain text, and Section 2.1 sits under
                // Chapter Two.
                Assert.Equal(new[] { "Chapter One & Intro", "Chapter Two" }, toc.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal("Section 2.1", toc.Nodes[1].Nodes[0].Text);
                int wide = Ui.Get<PictureBox>(preview, "previewBox").Width;
                // The first hideToC click narrows the preview box; after each click, the
                // re-rendered page must still fit.
                Rendered(preview, () => Click(preview, "hideToC"));
                Assert.True(Ui.Get<PictureBox>(preview, "previewBox").Width < wide);
                AssertFits(preview, 1);
                Rendered(preview, () => Click(preview, "hideToC"));
                AssertFits(preview, 1);
                // Selecting an outline node goes to its page; Section 2.1 is on page 5.
                Rendered(preview, () => toc.SelectedNode = toc.Nodes[1].Nodes[0]);
                Assert.Equal(5, Page(preview));
                Assert.Null(Ui.Get<object>(preview, "_pdfview"));
            });
        }

        [Fact]
        public void HistoryDropsOnlyTheForwardEntriesWhenANewPageIsVisited()
        {
            WithSample((form, preview, file) =>
            {
                string first = Drawn(preview);
                // Pages 1, 2 and 3 are visited; two steps back reach page 1 and one forward
                // reaches page 2, drawing the same pixels as before.
                Rendered(preview, () => preview.SetPage(2));
                string second = Drawn(preview);
                Rendered(preview, () => preview.SetPage(3));
                Rendered(preview, () => Click(preview, "previousPage"));
                Rendered(preview, () => Click(preview, "previousPage"));
                Assert.Equal(1, Page(preview));
                Assert.Equal(first, Drawn(preview));
                Rendered(preview, () => Click(preview, "nextPage"));
                Assert.Equal(2, Page(preview));

                // Visiting page 5 from page 2 drops the forward entry for page 3, so back goes to
                // 2 and forward goes to 5.
                Rendered(preview, () => preview.SetPage(5));
                string fifth = Drawn(preview);
                Rendered(preview, () => Click(preview, "previousPage"));
                Assert.Equal(second, Drawn(preview));
                Rendered(preview, () => Click(preview, "nextPage"));
                Assert.Equal(5, Page(preview));
                Assert.Equal(fifth, Drawn(preview));

                string other = Path.Combine(Path.GetDirectoryName(file), "other.pdf");
                File.Copy(file, other);
                // History crosses files: one step back from other.pdf at page 3 returns to
                // sample.pdf at page 5.
                Rendered(preview, () => preview.SetFileToPreview(other, 3));
                Rendered(preview, () => Click(preview, "previousPage"));
                Assert.Equal("sample.pdf", preview.TabText);
                Assert.Equal(fifth, Drawn(preview));
            });
        }

        [Fact]
        public void FindGoesToThePageWithTheTextAndFindForwardAndBackMoveOn()
        {
            WithSample((form, preview, file) =>
            {
                Ui.Get<ToolStripTextBox>(preview, "findText").Text = "needle";
                // Enter in the find box runs the search; the first match for needle is on page 3,
                // which m_searchResult also records.
                Ui.Call(preview, "findText_KeyDown", null, new KeyEventArgs(Keys.Enter));
                Assert.Equal(3, Page(preview));
                Assert.Equal(3, Ui.Get<SearchResult>(preview, "m_searchResult").page);
                Click(preview, "findForward");
                Assert.Equal(5, Page(preview));
                // A second findForward at the last match stays on page 5, and findBack returns to
                // 3.
                Click(preview, "findForward");
                Assert.Equal(5, Page(preview));
                Click(preview, "findBack");
                Assert.Equal(3, Page(preview));
            });
        }

        [Fact]
        public void ZoomStaysWithinItsBoundsAndTheFitButtonsSetTheirStyle()
        {
            WithSample((form, preview, file) =>
            {
                // Thirty zoom-out steps end at the lower bound, 0.1, rather than going below it.
                for (int i = 0; i < 30; i++)
                    Click(preview, "zoomOut");
                Assert.Equal(0.1f, (float)Param(preview, "m_zoom"));
                for (int i = 0; i < 40; i++)
                    Click(preview, "zoomIn");
                // Forty zoom-in steps stop at about 3.0; the range allows for float rounding over
                // the steps.
                Assert.InRange((float)Param(preview, "m_zoom"), 2.95f, 3.05f);

                Click(preview, "fitWidth");
                Assert.Equal(ZoomStyle.kFitWidth, Param(preview, "m_zoomstyle"));
                // Fit width also resets the zoom factor to 1.0.
                Assert.Equal(1.0f, Param(preview, "m_zoom"));
                Rendered(preview, () => Click(preview, "fitPage"));
                Assert.Equal(ZoomStyle.kFitPage, Param(preview, "m_zoomstyle"));
            });
        }

        [Fact]
        public void FacingDrawsPairsToTheLastPageOfAnOddCountAndTheOtherModesKeepThePage()
        {
            WithSample((form, preview, file) =>
            {
                string first = Drawn(preview);
                // End and Home record the last and first single pages for later comparison.
                Rendered(preview, () => Key(preview, Keys.End));
                string last = Drawn(preview);
                Rendered(preview, () => Key(preview, Keys.Home));
                // A new style, then the first change of the display parameters: both render.
                Rendered(preview, () => Click(preview, "fitWidth"));
                Rendered(preview, () => Click(preview, "fitPage"));
                Rendered(preview, () => Click(preview, "facing"));
                // Five pages taken two at a time give three positions, so the scroll bar's Maximum
                // becomes 3, and two pages side by side must fit the box.
                Assert.Equal(3, Ui.Get<VScrollBar>(preview, "vScrollBar1").Maximum);
                AssertFits(preview, 2);
                Rendered(preview, () => Click(preview, "single"));
                // Back in single mode, page 1 draws exactly as at the start.
                Assert.Equal(first, Drawn(preview));

                // From the last facing position, each other mode must land on page 5, with five
                // scroll positions again and page 5 drawn as before.
                foreach (string mode in new[] { "single", "singleCont", "facingCont" })
                {
                    Rendered(preview, () => Click(preview, "facing"));
                    Key(preview, Keys.End);
                    Rendered(preview, () => Click(preview, mode));
                    Assert.Equal(5, Page(preview));
                    Assert.Equal(5, Ui.Get<VScrollBar>(preview, "vScrollBar1").Maximum);
                    Assert.Equal(last, Drawn(preview));
                }
            });
        }

        [Fact]
        public void RotateCyclesThroughFourValues()
        {
            WithSample((form, preview, file) =>
            {
                int[] seen = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    Click(preview, "rotateRight");
                    // Each click adds 90, and the sequence 90, 180, -90, 0 shows that 270 is kept
                    // as -90, so the fourth click returns to 0.
                    seen[i] = (int)Param(preview, "m_rotate");
                }
                Assert.Equal(new[] { 90, 180, -90, 0 }, seen);
                Rendered(preview, () => Click(preview, "rotateLeft"));
                Bitmap page = Ui.Get<Bitmap>(preview, "pageImage");
                // Turned a quarter left, the portrait page draws wider than tall.
                Assert.True(page.Width > page.Height);
            });
        }

        [Fact]
        public void ToolbarHidesTheOutlineAndEnlargesThePreview()
        {
            WithSample((form, preview, file) =>
            {
                SplitContainer split = Ui.Get<SplitContainer>(preview, "splitContainer1");
                bool collapsed = split.Panel1Collapsed;
                Click(preview, "hideToC");
                // hideToC toggles the outline panel, whatever its starting state.
                Assert.NotEqual(collapsed, split.Panel1Collapsed);

                Click(preview, "enlarge");
                // enlarge docks the preview as the document; F11 returns it to the right, and
                // Ctrl+L enlarges it again.
                Assert.Equal(DockState.Document, preview.DockState);
                Key(preview, Keys.F11);
                Assert.Equal(DockState.DockRight, preview.DockState);
                Key(preview, Keys.L | Keys.Control);
                Assert.Equal(DockState.Document, preview.DockState);
            });
        }

        [Fact]
        public void KeysMoveThroughPagesAndMarkersAndSetZoomAndRotation()
        {
            WithSample((form, preview, file) =>
            {
                Key(preview, Keys.End);
                Assert.Equal(5, Page(preview));
                // After M on page 5 and then Home, T and N move to page 5 and B moves to page 1.
                Key(preview, Keys.M);
                Key(preview, Keys.Home);
                Assert.Equal(1, Page(preview));
                Key(preview, Keys.T);
                Assert.Equal(5, Page(preview));
                Key(preview, Keys.B);
                Assert.Equal(1, Page(preview));
                Key(preview, Keys.N);
                Assert.Equal(5, Page(preview));
                // Prior then Back end on page 3, and Space then Next end on page 5.
                Key(preview, Keys.Prior);
                Key(preview, Keys.Back);
                Assert.Equal(3, Page(preview));
                Key(preview, Keys.Space);
                Key(preview, Keys.Next);
                Assert.Equal(5, Page(preview));

                // A selects actual size; arrow keys then pan, and opposite arrows bring both pans
                // back to 0.
                Rendered(preview, () => Key(preview, Keys.A));
                Assert.Equal(ZoomStyle.kActualSize, Param(preview, "m_zoomstyle"));
                Key(preview, Keys.Down);
                Assert.True((int)Param(preview, "m_pany") > 0);
                Key(preview, Keys.Right);
                Assert.True((int)Param(preview, "m_panx") > 0);
                Key(preview, Keys.Left);
                Key(preview, Keys.Up);
                Assert.Equal(0, (int)Param(preview, "m_panx") + (int)Param(preview, "m_pany"));
                // W and Ctrl with 1, 2 and 3 choose fit page, fit height and fit width.
                Key(preview, Keys.W);
                Assert.Equal(ZoomStyle.kFitPage, Param(preview, "m_zoomstyle"));
                Key(preview, Keys.D3 | Keys.Control);
                Assert.Equal(ZoomStyle.kFitWidth, Param(preview, "m_zoomstyle"));
                Key(preview, Keys.D2 | Keys.Control);
                Assert.Equal(ZoomStyle.kFitHeight, Param(preview, "m_zoomstyle"));
                Key(preview, Keys.D1 | Keys.Control);
                Assert.Equal(ZoomStyle.kFitPage, Param(preview, "m_zoomstyle"));

                // Add and OemMinus step the zoom by 0.1 from 1.0; the comparison uses three
                // decimal places.
                Key(preview, Keys.Add);
                Assert.Equal(1.1f, (float)Param(preview, "m_zoom"), 3);
                Key(preview, Keys.OemMinus);
                Assert.Equal(1.0f, (float)Param(preview, "m_zoom"), 3);
                // R and L rotate a quarter turn each way, from 0 to 90 and back.
                Key(preview, Keys.R);
                Assert.Equal(90, Param(preview, "m_rotate"));
                Key(preview, Keys.L);
                Assert.Equal(0, Param(preview, "m_rotate"));
            });
        }

        [Fact]
        public void TheMouseWheelTurnsPages()
        {
            WithSample((form, preview, file) =>
            {
                // A wheel delta of -120 moves one page forward, and +120 moves one page back.
                Ui.Call(preview, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
                Ui.Pump(60);
                Assert.Equal(2, Page(preview));
                Ui.Call(preview, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
                Ui.Pump(60);
                Assert.Equal(1, Page(preview));
            });
        }

        [Fact]
        public void ContextMenuThumbnailBookmarkTextZoomRotateAndToggles()
        {
            string folder = Ui.TempFolder();
            File.Copy("Data/sample.pdf", Path.Combine(folder, "sample.pdf"));
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Ui.Get<FileExplorerControl>(form, "m_explorer");
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                files.SelectPath(folder, true);
                // Selecting the first list item previews the sample, and page 3 is then shown for
                // the menu commands.
                Rendered(preview, () => files.listViewFiles.Items[0].Selected = true);
                preview.SetPage(3);

                // In tile view, blank is a point inside the first tile, half a tile across and 100
                // pixels down, read from the screen before and after grabbing.
                files.listViewFiles.View = View.Tile;
                Ui.Pump(200);
                Point blank = files.listViewFiles.Items[0].Bounds.Location + new Size(form.appSettings.TileWidth / 2, 100);
                Color before = ScreenPixel(files.listViewFiles, blank);
                Menu(preview, "Grab Thumbnail");
                Library.BooksRow row = form.GetSelectedDoc().GetSelectedRow();
                // Grab Thumbnail stores an image in the selected row's Image, as wide as a tile.
                using (Image thumbnail = Image.FromStream(new MemoryStream(row.Image)))
                    Assert.Equal(form.appSettings.TileWidth, thumbnail.Width);
                Ui.Pump(200);
                Assert.NotEqual(before, ScreenPixel(files.listViewFiles, blank));
                // The sampled pixel must change and end white.
                Assert.Equal(Color.White.ToArgb(), ScreenPixel(files.listViewFiles, blank).ToArgb());

                string saved = Path.Combine(folder, "page.png");
                // Menu does not return while the save dialog is open, so a timer started
                // beforehand answers it. The timer finds the dialog as the open form with an
                // accept button, enters the path and accepts.
                Timer answer = new Timer { Interval = 500, Enabled = true };
                answer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.AcceptButton != null);
                    if (dialog == null)
                        return;
                    answer.Stop();
                    FindFileName(dialog).Text = saved;
                    dialog.AcceptButton.PerformClick();
                };
                Menu(preview, "Save Image");
                using (Image image = Image.FromFile(saved))
                    Assert.Equal(Ui.Get<PictureBox>(preview, "previewBox").Image.Size, image.Size);

                Menu(preview, "Add Bookmark");
                // Add Bookmark appends one line per bookmark to the row's BookInfo Bookmarks, and
                // Dump Text writes the page's text lines to the log.
                Assert.Equal("Page 3!3\n", row.GetBookInfoRows()[0].Bookmarks);
                Menu(preview, "Dump Text");
                Assert.Contains("Page 3 Charlie needle\nCharlie second line", Log(form));
                // With the list selection cleared, the next bookmark still goes to the same row,
                // after the first line.
                files.listViewFiles.SelectedItems.Clear();
                Key(preview, Keys.Next);
                Menu(preview, "Add Bookmark");
                Assert.Equal("Page 3!3\nPage 4!4\n", row.GetBookInfoRows()[0].Bookmarks);

                Menu(preview, "Zoom", "Fit Height");
                Assert.Equal(ZoomStyle.kFitHeight, Param(preview, "m_zoomstyle"));
                Menu(preview, "Rotate", "Counterclockwise");
                Assert.Equal(-90, Param(preview, "m_rotate"));
                Menu(preview, "Toggle", "Toggle Toolbar");
                Assert.False(Ui.Get<ToolStrip>(preview, "toolStrip1").Visible);
                Menu(preview, "Toggle", "Toggle Scrollbars");
                // Toggling the scrollbars re-renders the page, so the scroll bar is checked only
                // after m_callback is null and m_queue has completed.
                Assert.True(Ui.Pump(() => Ui.Get<Action>(preview, "m_callback") == null && Ui.Get<Task>(form.pdflrf, "m_queue").IsCompleted));
                Ui.Pump(100);
                Assert.False(Ui.Get<VScrollBar>(preview, "vScrollBar1").Visible);
                Menu(preview, "Toggle", "Toggle Zoom");
                // Toggle Zoom docks the preview as the document, as enlarge does.
                Assert.Equal(DockState.Document, preview.DockState);
            });
        }

        static Color ScreenPixel(Control control, Point point)
        {
            // Reads what is on screen, so the control must be visible and uncovered at that point.
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(pixel))
                    g.CopyFromScreen(control.PointToScreen(point), Point.Empty, new Size(1, 1));
                return pixel.GetPixel(0, 0);
            }
        }

        /// <summary>
        /// The save dialog's file name box, which holds the name the menu item proposes.
        /// </summary>
        static Control FindFileName(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                // Searches depth-first: a ComboBox holding image.png is returned, otherwise its
                // children are searched; the result is null when none is found.
                Control found = child is ComboBox && child.Text == "image.png" ? child : FindFileName(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void ADraggedSelectionLogsTheTextUnderIt()
        {
            WithSample((form, preview, file) =>
            {
                PictureBox box = Ui.Get<PictureBox>(preview, "previewBox");
                Bitmap page = Ui.Get<Bitmap>(preview, "pageImage");
                // The page image is taken to be centred in the box, so its top-left lies half the
                // spare width and height in; for example, a 600 pixel wide page in an 800 pixel
                // box starts 100 pixels in.
                Point origin = box.PointToScreen(new Point((box.Width - page.Width) / 2, (box.Height - page.Height) / 2));
                MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                // In points of the 612 x 792 page: close around the letters of "Page 1 Alpha" and
                // "Alpha second", from above the first line's capitals to below the second's
                // baseline, inside the characters' boxes (66 to 99 and 126 to 159 high).
                Cursor.Position = origin + new Size(page.Width * 68 / 612, page.Height * 72 / 792);
                // The mouse events carry 0,0 as their position; the test places the screen cursor
                // before each one.
                Ui.Call(box, "OnMouseDown", left);
                Cursor.Position = origin + new Size(page.Width * 215 / 612, page.Height * 154 / 792);
                Ui.Call(box, "OnMouseMove", left);
                Ui.Call(box, "OnMouseUp", left);
                // The selected text is logged one text line per line, between newlines.
                Assert.Contains("\nPage 1 Alpha\nAlpha second\n", Log(form));
            });
        }

        [Fact]
        public void ADroppedDocumentOpensAndHidingThePreviewClosesTheFile()
        {
            string file = Path.Combine(Ui.TempFolder(), "dropped.pdf");
            File.Copy("Data/sample.pdf", file);
            Ui.WithApp(form =>
            {
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                // The drop handler opens the dropped file in the preview.
                Rendered(preview, () => Ui.Call(preview, "PreviewControl_DragDrop", preview, FilesTests.Drop(file)));
                Assert.Equal("dropped.pdf", preview.TabText);

                // Overwriting the file leaves the page count at 5 while the preview has it open;
                // after Hide, the renderer reports -1 for the same path.
                File.WriteAllText(file, "no longer a PDF");
                Assert.Equal(5, form.pdflrf.grab_numpages(file));
                preview.Hide();
                Assert.Equal(-1, form.pdflrf.grab_numpages(file));
            });
        }

        [Fact]
        public void AFileTheRendererCannotOpenLogsItsErrorAndShowsTheErrorImage()
        {
            string file = Path.Combine(Ui.TempFolder(), "broken.pdf");
            File.WriteAllText(file, "not a PDF");
            Ui.WithApp(form =>
            {
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                PictureBox box = Ui.Get<PictureBox>(preview, "previewBox");
                preview.SetFileToPreview(file, 1);
                // A failed open shows the box's ErrorImage and logs the renderer's error text,
                // which must not be empty.
                Assert.True(Ui.Pump(() => box.Image == box.ErrorImage));
                Assert.Contains("Error: " + form.pdflrf.get_error_string(), Log(form));
                Assert.NotEmpty(form.pdflrf.get_error_string());
                Click(preview, "facing");
                // With no pages rendered, facing leaves the scroll bar's Maximum at 1.
                Assert.Equal(1, Ui.Get<VScrollBar>(preview, "vScrollBar1").Maximum);
                // A click on a page that did not render selects nothing.
                MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                Cursor.Position = box.PointToScreen(new Point(9, 9));
                Ui.Call(box, "OnMouseDown", left);
                Ui.Call(box, "OnMouseUp", left);
            });
        }

        [Fact]
        public void TextAndHelpFilesTakeTheWebBrowser()
        {
            string folder = Ui.TempFolder();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "plain text");
            File.WriteAllText(Path.Combine(folder, "help.chm"), "");
            Ui.WithApp(form =>
            {
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                preview.SetFileToPreview(Path.Combine(folder, "notes.txt"), 1);
                // A text file is shown in webBrowser1, and the picture box is hidden.
                Assert.True(Ui.Get<WebBrowser>(preview, "webBrowser1").Visible);
                Assert.False(Ui.Get<PictureBox>(preview, "previewBox").Visible);
                preview.SetFileToPreview(Path.Combine(folder, "help.chm"), 1);
                // A help file is opened by URL, logged as the its: prefix, then the path, then two
                // colons.
                Assert.Contains("Opening url its:" + Path.Combine(folder, "help.chm") + "::", Log(form));
            });
        }
    }
}
