using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using BrightIdeasSoftware;
using WeifenLuo.WinFormsUI.Docking;

namespace BookBrowser
{
    /// <summary>
    /// The main window: the Files window as the document, the Preview beside it and the Log below.
    /// It joins them: a file selected in Files is shown in the Preview, and both log here.
    /// </summary>
    public class MainForm : Form
    {
        public AppSettings appSettings;
        public PdfLrf pdflrf = new PdfLrf();

        readonly DockPanel m_dockPanel = new DockPanel();
        readonly TextBox m_logBox = new TextBox();
        readonly FileExplorerControl m_explorer;
        readonly PreviewControl m_preview;
        IDocumentListView m_selectedDoc;

        static string SettingsPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BookBrowser", "settings.xml"); }
        }

        public MainForm()
        {
            appSettings = AppSettings.Load(SettingsPath);
            Text = "BookBrowser";
            Size = new Size(1200, 800);
            m_dockPanel.Dock = DockStyle.Fill;
            Controls.Add(m_dockPanel);

            m_logBox.Multiline = true;
            m_logBox.ReadOnly = true;
            m_logBox.ScrollBars = ScrollBars.Both;
            m_logBox.Dock = DockStyle.Fill;
            ToolWindow log = new ToolWindow { Text = "Log" };
            log.Controls.Add(m_logBox);
            log.Show(m_dockPanel, DockState.DockBottom);

            m_explorer = new FileExplorerControl(this);
            m_explorer.Show(m_dockPanel);
            m_preview = new PreviewControl(this);
            m_preview.Show(m_dockPanel);
            m_explorer.UpdateSavedLocations(appSettings.SavedLocations);

            FormClosed += (sender, e) =>
            {
                appSettings.SavedLocations = m_explorer.GetSavedLocations();
                appSettings.Save(SettingsPath);
                pdflrf.close();
            };
        }

        public static BaseRenderer CreateBookRenderer(Library library)
        {
            return new BookRenderer();
        }

        /// <summary>
        /// Dragging the splitter takes the focus; it goes back to the control that had it, so the
        /// window's keys keep working.
        /// </summary>
        public static void HookSplitterWindow(SplitContainer splitContainer)
        {
            Control focused = null;
            splitContainer.MouseDown += (sender, e) => focused = splitContainer.ActiveControl;
            splitContainer.SplitterMoved += (sender, e) =>
            {
                if (focused != null)
                    focused.Focus();
            };
        }

        public static void ToggleSplitter(SplitContainer splitContainer, bool hide)
        {
            splitContainer.Panel1Collapsed = hide;
        }

        /// <summary>
        /// Previews the selected file at the page when it is a handled type; a folder or no
        /// selection leaves the preview as it is.
        /// </summary>
        public void SelectionChanged(IDocumentListView doc, int page)
        {
            Library.BooksRow row = doc.GetSelectedRow();
            if (row != null && Library.IsHandledFileType(Path.GetExtension(row.Filename), appSettings.ViewOfficeDocs))
                m_preview.SetFileToPreview(row.Filename, page);
        }

        public void SetSelectedDoc(IDocumentListView doc)
        {
            m_selectedDoc = doc;
        }

        public IDocumentListView GetSelectedDoc()
        {
            return m_selectedDoc;
        }

        public void ControlActivated(ToolWindow window)
        {
            Text = "BookBrowser - " + window.TabText;
        }

        public void Log(string message)
        {
            Log(message, LogLevel.Info);
        }

        public void Log(string message, LogLevel level)
        {
            string line = (level == LogLevel.Error ? "Error: " : "") + message.TrimEnd('\n');
            Console.WriteLine(line);
            m_logBox.AppendText(line + Environment.NewLine);
        }

        /// <summary>
        /// Shows in Files a tag ("tag:name"), the saved locations ("saved:") or a folder.
        /// </summary>
        public void BrowseToFolder(string path)
        {
            if (path.StartsWith("tag:"))
            {
                m_explorer.GotoTag(path);
            }
            else if (path == "saved:")
            {
                m_explorer.PopulateListFromPath(m_explorer.GetSavedLocations(), true);
                m_explorer.GotoPath(path);
            }
            else
            {
                m_explorer.PopulateListFromPath(path, false);
                m_explorer.GotoPath(path);
            }
        }

        /// <summary>
        /// Moves the preview into the document area, where it fills the window, and back.
        /// </summary>
        public void TogglePreview()
        {
            m_preview.Show(m_dockPanel, m_preview.DockState == DockState.Document ? m_preview.ShowHint : DockState.Document);
        }

        /// <summary>
        /// Keeps the image, scaled to the tile width, as the row's thumbnail.
        /// </summary>
        public void UpdateImage(Library.BooksRow row, Image image)
        {
            int height = Math.Max(1, image.Height * appSettings.TileWidth / image.Width);
            using (Bitmap thumbnail = new Bitmap(image, appSettings.TileWidth, height))
            using (MemoryStream stream = new MemoryStream())
            {
                thumbnail.Save(stream, ImageFormat.Png);
                row.Image = stream.ToArray();
            }
        }

        /// <summary>
        /// Draws a tile: the row's thumbnail with its title below, or the title alone.
        /// </summary>
        class BookRenderer : BaseRenderer
        {
            public override void RenderItem(DrawListViewItemEventArgs e, Graphics g, Rectangle itemBounds, object rowObject)
            {
                Library.BooksRow row = (Library.BooksRow)((DataRowView)rowObject).Row;
                g.FillRectangle(e.Item.Selected ? SystemBrushes.Highlight : SystemBrushes.Window, itemBounds);
                Rectangle text = itemBounds;
                if (row.Image != null)
                {
                    using (Image thumbnail = Image.FromStream(new MemoryStream(row.Image)))
                    {
                        g.DrawImage(thumbnail, itemBounds.Left, itemBounds.Top, thumbnail.Width, thumbnail.Height);
                        text = Rectangle.FromLTRB(itemBounds.Left, itemBounds.Top + thumbnail.Height, itemBounds.Right, itemBounds.Bottom);
                    }
                }
                TextRenderer.DrawText(g, row.Title, e.Item.Font, text, SystemColors.WindowText, TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak);
            }
        }
    }
}
