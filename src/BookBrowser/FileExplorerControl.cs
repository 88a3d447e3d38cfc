/*
 * Shows a shell folder tree beside a list of files and folders kept in one Library dataset.
 * PopulateListFromPath reads folders from disk into m_library and tags each row with a "dir:" line
 * naming its folder. GotoPath and GotoTag then show a slice of that table by setting a LIKE filter
 * on the shared books BindingSource. m_cache stops a path from being read again until F5 is
 * pressed. Tree nodes carry ShellItems and are filled when first expanded. Two further roots hold
 * saved locations and tags, and SelectPath walks the tree down to a path and hands it to the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using BrightIdeasSoftware;
using System.IO;
using System.Data;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;

namespace BookBrowser
{
    public class FileExplorerControl : ToolWindow
    {
        private MainForm form;
        /// <summary>
        /// Path last shown by GotoPath. It stays empty until a folder is browsed and may hold
        /// "saved:", which F5 reads as the saved locations.
        /// </summary>
        string m_path = "";
        ExplorerDocumentListView m_document;
        Library m_library = new Library();
        /// <summary>
        /// Holds the paths already scanned into m_library. A cached path is not read from disk
        /// again until F5 clears this, unless it is read as a saved location, which tags its rows.
        /// </summary>
        Dictionary<string, bool> m_cache = new Dictionary<string, bool>();
        private ContextMenuStrip tagMenuStrip;
        /// <summary>
        /// Root named "saved:". It is created by LoadRootNodes, so saving, listing or updating
        /// saved locations needs that call to have run.
        /// </summary>
        private TreeNode favRoot;
        /// <summary>
        /// Root named "tag:" holding one child per tag added through AddTag.
        /// </summary>
        private TreeNode tagRoot;
        /// <summary>
        /// Desktop shell item at the top of the tree. Its IconIndex is reused for the
        /// saved-location and tag nodes.
        /// </summary>
        ShellItem m_shDesktop;

        private System.ComponentModel.IContainer components = null;
        public BrightIdeasSoftware.DataListView listViewFiles;
        private System.Windows.Forms.TreeView treeWnd;
        private System.Windows.Forms.SplitContainer splitContainer1;

        /// <summary>
        /// Order matters here: the static InitializeListView adds Title and Year first, so the
        /// instance InitializeListView can reach AllColumns[0] and add its Type column after them.
        /// Binding the DataSource comes only after the columns exist.
        /// </summary>
        public FileExplorerControl(MainForm f)
        {
            InitializeComponent();
            form = f;

            m_document = new ExplorerDocumentListView(listViewFiles, m_library);
            ExplorerDocumentListView.InitializeListView(listViewFiles, 
                null,null, MainForm.CreateBookRenderer(m_library), f.appSettings.TileWidth);

            InitializeListView();
            listViewFiles.DataSource = m_document.GetBindingSource();
            MainForm.HookSplitterWindow(splitContainer1);

            AllowDrop = true;
            DragEnter += new DragEventHandler(FileExplorerControl_DragEnter);
            DragDrop += new DragEventHandler(FileExplorerControl_DragDrop);

            // Activating a folder row reads it into the library, unless it is already cached, and
            // filters the list to it. Activating a file opens it through the shell's default
            // handler.
            listViewFiles.ItemActivate += (sender, e) => {
                ObjectListView list = sender as ObjectListView;
                DataRowView drv = list.GetSelectedObject() as DataRowView;
                Library.BooksRow row = drv.Row as Library.BooksRow;

                if (System.IO.Directory.Exists(row.Filename))
                {
                    PopulateListFromPath(row.Filename, false);
                    GotoPath(row.Filename);
                }
                else
                {
                    System.Diagnostics.Process.Start(row.Filename);
                }
            };

            listViewFiles.SelectionChanged += (sender, e) => {
                ObjectListView list = sender as ObjectListView;
                DataRowView row = list.GetSelectedObject() as DataRowView;

                if (row != null)
                {
                    // Moving the CurrencyManager position makes the books source's current row
                    // follow the list selection. The CurrentChanged handler then refreshes the
                    // BookInfo binding to match.
                    m_document.GetBindingSource().CurrencyManager.Position = m_document.GetBindingSource().IndexOf(row);
                }

                // When no callback is pending, the form is told at once and a no-op callback is
                // left in its place. Later changes store the notification in m_callback instead.
                // In both cases the timer restarts from zero.
                m_timer.Stop();
                if (m_callback == null)
                {
                    form.SelectionChanged(m_document, 1);
                    m_callback = () => { };
                }
                else
                {
                    m_callback = () => { form.SelectionChanged(m_document, 1); };
                }
                m_timer.Start();
            };

            listViewFiles.VisibleChanged += (sender, e) => {
                if (listViewFiles.Visible)
                    form.SetSelectedDoc(m_document);
            };

            listViewFiles.KeyUp += (sender, e) =>
            {
                // Before a folder is browsed there is no path to read again or go up from.
                if (m_path.Length == 0)
                    return;
                if (e.KeyCode == Keys.F5)
                {
                    // Clears the cache so the folder below, or the saved locations, are read from
                    // disk again.
                    m_cache.Clear();
                    if (m_path == "saved:")
                        PopulateListFromPath(GetSavedLocations(), true);
                    else
                        PopulateListFromPath(m_path, false);
                }
                // Goes up one folder. A root such as C:\ has no Parent, so Back does nothing
                // there.
                if (e.KeyCode == Keys.Back)
                {
                    DirectoryInfo d = new DirectoryInfo(m_path);
                    if (d.Parent != null)
                    {
                        PopulateListFromPath(d.Parent.FullName, false);
                        GotoPath(d.Parent.FullName);
                    }
                }
            };

            this.tagMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.tagMenuStrip.Items.Add("Save Location", null, (o, a) => 
            {
                // Saved nodes use the path as both key and text and carry no Tag, so
                // treeWnd_BeforeExpand resolves them later. A path already saved is skipped.
                ShellItem item = treeWnd.SelectedNode.Tag as ShellItem;

                if (item != null && !favRoot.Nodes.ContainsKey(item.Path))
                {
                    TreeNode tn = favRoot.Nodes.Add(item.Path, item.Path, m_shDesktop.IconIndex, m_shDesktop.IconIndex);
                    tn.Nodes.Add("PH"); //used to display the treeview expand button which trigger the BeforeExpand event which will let us populate the tree with children
                }
            });

            this.tagMenuStrip.Items.Add("Unsave Location", null, (o, a) => 
            {
                // Only direct children of the saved root are removed, so this does nothing on any
                // other node.
                if (treeWnd.SelectedNode.Parent == favRoot)
                    favRoot.Nodes.Remove(treeWnd.SelectedNode);
            });

            SystemImageList.SetTVImageList(treeWnd.Handle);  //kinda need to do this for system image list to load

            this.treeWnd.ContextMenuStrip = tagMenuStrip;
            treeWnd.BeforeExpand += new TreeViewCancelEventHandler(treeWnd_BeforeExpand);

            this.VisibleChanged += (sender, e) =>
            {
                if (this.Visible)
                {
                    form.ControlActivated(this);
                    form.Log("explorer tree activated\n");
                }
            };

            treeWnd.AfterSelect += new TreeViewEventHandler(treeWnd_AfterSelect);
            LoadRootNodes();

        }

        /// <summary>
        /// Offers a copy only when exactly one file-system item is dragged. Several items, or data
        /// that is not a file drop, get no effect.
        /// </summary>
        private void FileExplorerControl_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (filenames.Length == 1)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }
            
            e.Effect = DragDropEffects.None;
            
        }

        /// <summary>
        /// A dropped file of a handled type opens its folder and selects the file in the list. Any
        /// other dropped path is passed to SelectPath itself.
        /// </summary>
        private void FileExplorerControl_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

            string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
            
            if (filenames.Length == 1)
            {
                string ext = Path.GetExtension(filenames[0]);

                if (Library.IsHandledFileType(ext, form.appSettings.ViewOfficeDocs))
                {
                    SelectPath(Path.GetDirectoryName(filenames[0]), true);
                    // Matches on the name without its extension, and FindItemWithText takes the
                    // first item whose text begins with that string.
                    ListViewItem item = listViewFiles.FindItemWithText(Path.GetFileNameWithoutExtension(filenames[0]));
                    if (item != null)
                        item.Selected = true;
                }
                else
                {
                    SelectPath(filenames[0], true);
                }
            }                
        }


        /// <summary>
        /// Picks the largest unit the size reaches. For example, 1536 passes the 1024 test and
        /// gives "1.5 KB", 3221225472 gives "3 GB", and 500 gives "500 bytes".
        /// </summary>
        private string FormatFileSize(long size)
        {
            int[] sizes = { 1073741824, 1048576, 1024 };
            string[] labels = { "GB", "MB", "KB" };

            for (int i = 0; i < sizes.Length; i++)
            {
                if (size >= sizes[i])
                    return String.Format("{0:#,##0.##} " + labels[i], ((double)size / sizes[i]));
            }

            return String.Format("{0} bytes", size);
        }

        private void InitializeListView()
        {
            SysImageListHelper helper = new SysImageListHelper(listViewFiles);
            // Replaces the Title column's icon with the system icon for the row's file or folder.
            listViewFiles.AllColumns[0].ImageGetter = x =>
            {
                Library.BooksRow row = (Library.BooksRow)((DataRowView)x).Row;
                return helper.GetImageIndex(row.Filename);
            };


            OLVColumn typeColumn = new OLVColumn();
            typeColumn.Text = "Type";
            typeColumn.IsVisible = false;
            listViewFiles.AllColumns.Add(typeColumn);
            // The hidden Type column's value is whether the file extension is a handled type,
            // under the current setting for office documents.
            typeColumn.AspectGetter = x =>
            {
                Library.BooksRow row = (Library.BooksRow)((DataRowView)x).Row;
                return Library.IsHandledFileType(Path.GetExtension(row.Filename), form.appSettings.ViewOfficeDocs);
            };

            // Group keys: 0 for handled documents, 1 for folders, 2 for anything else. Folders are
            // tested first, so a folder with a handled-looking extension still groups as a folder.
            typeColumn.GroupKeyGetter = key =>
            {
                Library.BooksRow row = (Library.BooksRow)((DataRowView)key).Row;
                string fpath = row.Filename;
                if (Directory.Exists(fpath))
                    return 1;
                if (Library.IsHandledFileType(Path.GetExtension(fpath), form.appSettings.ViewOfficeDocs))
                    return 0;
                else
                    return 2;
            };

            typeColumn.GroupKeyToTitleConverter = key =>
            {
                switch ((int)key)
                {
                    case 0: return "Handled Documents";
                    case 1: return "Directories";
                    default: return "Other";
                }
            };

            // Handled documents get a GhostWhite background; other rows keep the default colour.
            listViewFiles.RowFormatter = olvi =>
            {
                Library.BooksRow row = (Library.BooksRow)((DataRowView)olvi.RowObject).Row;
                string fpath = row.Filename;
                if (Library.IsHandledFileType(Path.GetExtension(fpath), form.appSettings.ViewOfficeDocs))
                    olvi.BackColor = System.Drawing.Color.GhostWhite;
            };

            listViewFiles.Columns.Add(typeColumn);
            listViewFiles.Sort(typeColumn, SortOrder.Descending);
        }

        /// <summary>
        /// Makes a value literal inside a DataColumn LIKE expression. The wildcard and bracket
        /// characters are wrapped in brackets and single quotes are doubled. For example, C:\a'b[1]
        /// becomes C:\a''b[[]1[]].
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '*' || c == '%')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }


        public void PopulateListFromPath(string path, bool savedPath)
        {
            // A cached path is skipped here even when savedPath is true. Only the list overload
            // re-reads cached saved locations.
            if (m_cache.ContainsKey(path)) return;
            List<string> dirs = new List<string>();
            dirs.Add(path);
            PopulateListFromPath(dirs, savedPath);
        }

        public void AddFile(string filename, string tag)
        {
            // Adds the tag to the row's Tags through Library.AddTag, using the row that
            // m_library.AddFile returns for the filename.
            Library.BooksRow file = m_library.AddFile(filename);
            file.Tags = Library.AddTag(file.Tags, tag);
        }

        /// <summary>
        /// Loads several folders in one batch. The list is frozen and both tables are put in load
        /// mode, so notifications, index upkeep and constraint checks wait until the end.
        /// Afterwards AcceptChanges commits the batch and the list is redrawn once.
        /// </summary>
        public void PopulateListFromPath(List<string> paths, bool savedPath)
        {
            listViewFiles.Freeze();
            m_library.Books.BeginLoadData();
            m_library.BookInfo.BeginLoadData();

            foreach (string path in paths)
            {
                // Saved locations are always re-read. Other paths are read only once until F5
                // clears m_cache.
                if (savedPath || !m_cache.ContainsKey(path))
                {
                    m_cache[path] = true;
                    // Starts with every row tagged as belonging to this folder. Each entry found
                    // on disk is struck off, so whatever is left has disappeared since the last
                    // read and is dropped. If the folder no longer exists, all its rows go.
                    List<DataRow> removedRows = new List<DataRow>(m_library.Books.Select("Tags LIKE '%*dir:" + EscapeFilterValue(path) + "\n*%'"));

                    DirectoryInfo di = new DirectoryInfo(path);
                    if (di.Exists)
                    {
                        FileSystemInfo[] fs = di.GetFileSystemInfos();
                        foreach (FileSystemInfo f in fs)
                        {
                            Library.BooksRow row = m_library.AddFile(f.FullName);
                            // Shown in the Year column as the last access time, in the form
                            // yyyy/MM/dd HH:mm.
                            row.Year = f.LastAccessTime.ToString("yyyy/MM/dd HH:mm");
                            // A row that already carries any "dir:" line gets no second one. Each
                            // tag is a line ending in \n, which the LIKE filters rely on.
                            if (!row.Tags.Contains("dir:"))
                                row.Tags = row.Tags + "dir:" + path + "\n";

                            // The "dir:saved:" line is what GotoPath("saved:") filters on to show
                            // all saved locations together.
                            if (savedPath && !row.Tags.Contains("dir:saved:\n"))
                                row.Tags += "dir:saved:\n";

                            removedRows.Remove(row);
                        }
                    }
                    foreach (DataRow row in removedRows)
                        m_library.Books.Rows.Remove(row);
                }
            }
            m_library.Books.EndLoadData();
            m_library.BookInfo.EndLoadData();
            m_library.AcceptChanges();
            listViewFiles.Unfreeze();            
        }

        /// <summary>
        /// Shows only rows tagged with this folder. For example, C:\Books gives Tags LIKE
        /// '%*dir:C:\Books' followed by a newline and '*%'. It only filters, so the folder must
        /// already have been read by PopulateListFromPath.
        /// </summary>
        public void GotoPath(string path)
        {
            m_path = path;
            string f = "Tags LIKE '%*dir:" + EscapeFilterValue(path) + "\n*%'";
            form.Log("Filter: " + f);
            listViewFiles.Freeze();
            m_document.GetBindingSource().Filter = f;
            listViewFiles.Unfreeze();
        }

        /// <summary>
        /// Filters on the raw tag text followed by a newline. Unlike GotoPath, it leaves m_path
        /// unchanged, so F5 and Back still act on the last folder.
        /// </summary>
        public void GotoTag(string tag)
        {
            string f = "Tags LIKE '%*" + EscapeFilterValue(tag) + "\n*%'";
            form.Log("Filter: " + f);
            listViewFiles.Freeze();
            m_document.GetBindingSource().Filter = f;
            listViewFiles.Unfreeze();
        }


        #region TreeView Stuff

        /// <summary>
        /// Rebuilds a node's children from its ShellItem's subfolders, sorted. Nodes are named by
        /// path so SelectPath can find them with Find. A "PH" child gives folders with subfolders
        /// an expand button. A node without a ShellItem is left as it is.
        /// </summary>
        public static void FillShellItems(TreeNode node)
        {
            ShellItem shNode = (ShellItem)node.Tag;
            if (shNode != null)
            {
                node.Nodes.Clear();
                ArrayList items = shNode.GetSubFolders();
                items.Sort();
                foreach (ShellItem item in items)
                {
                    TreeNode newNode = new TreeNode();
                    newNode.Text = item.DisplayName;
                    newNode.ImageIndex = item.IconIndex;
                    newNode.SelectedImageIndex = item.IconIndex;
                    newNode.Tag = item;
                    newNode.Name = item.Path;
                    if (item.IsFolder && item.HasSubFolder)
                    {
                        newNode.Nodes.Add("PH");
                    }
                    node.Nodes.Add(newNode);
                }
            }
        }

        void treeWnd_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Saved-location nodes have no Tag but a rooted path as their Name. Their ShellItem is
            // borrowed from the matching node in the desktop tree, found without expanding it, so
            // FillShellItems can list their subfolders.
            if (e.Node.Tag == null && Path.IsPathRooted(e.Node.Name))
            {
                TreeNode tn = SelectPath(e.Node.Name, false);
                if (tn != null)
                    e.Node.Tag = tn.Tag; //reuse this so we don't have to recreate these objects
            }
            FillShellItems(e.Node);
        }
             
        public void UpdateSavedLocations(List<string> sl)
        {
            // Adds only paths not already present as keys, so calling this again with the same
            // list adds nothing.
            foreach (string i in sl)
            {
                if (!favRoot.Nodes.ContainsKey(i))
                {
                    TreeNode tn = favRoot.Nodes.Add(i, i, m_shDesktop.IconIndex, m_shDesktop.IconIndex);
                    tn.Nodes.Add("PH"); //used to display the treeview expand button which trigger the BeforeExpand event which will let us populate the tree with children
                }
            }
        }

        public List<string> GetSavedLocations()
        {
            List<string> locs = new List<string>();
            // Reads each node's Text, which equals its path for saved nodes, and drops duplicates.
            foreach (TreeNode tn in favRoot.Nodes)
            {
                if (!locs.Contains(tn.Text))
                    locs.Add(tn.Text);
            }
            return locs;
        }

        public void AddTag(string key, string tag)
        {
            // The node's key is the tag and its text is key. A tag already present is not added
            // again.
            if (!tagRoot.Nodes.ContainsKey(tag))
            {
                tagRoot.Nodes.Add(tag, key, m_shDesktop.IconIndex, m_shDesktop.IconIndex);
            }
        }

        private void LoadRootNodes()
        {
            m_shDesktop = new ShellItem();
            TreeNode nodeDesktop = new TreeNode();
            nodeDesktop.Text = m_shDesktop.DisplayName;
            nodeDesktop.ImageIndex = m_shDesktop.IconIndex;
            nodeDesktop.SelectedImageIndex = m_shDesktop.IconIndex;
            nodeDesktop.Tag = m_shDesktop;
            nodeDesktop.Name = m_shDesktop.Path;

            ArrayList items = m_shDesktop.GetSubFolders();

            foreach (ShellItem item in items)
            {
                TreeNode newNode = new TreeNode();
                newNode.Text = item.DisplayName;
                newNode.ImageIndex = item.IconIndex;
                newNode.SelectedImageIndex = item.IconIndex;
                newNode.Tag = item;
                newNode.Name = item.Path;
                if (item.IsFolder && item.HasSubFolder)
                {
                    newNode.Nodes.Add("PH");
                }
                nodeDesktop.Nodes.Add(newNode);
            }

            treeWnd.Nodes.Clear();
            treeWnd.Nodes.Add(nodeDesktop);
            nodeDesktop.Expand();
            // Expanding each desktop child runs treeWnd_BeforeExpand on it, which fills in its
            // subfolders. Later Find calls by path can then reach one level deeper without the
            // user opening anything.
            foreach (TreeNode tn in nodeDesktop.Nodes)
            {
                tn.Expand();
                tn.Collapse();
            }

            // These roots' names, "saved:" and "tag:", are what treeWnd_AfterSelect and F5
            // recognise.
            favRoot = treeWnd.Nodes.Add("saved:", "Saved Locations", m_shDesktop.IconIndex, m_shDesktop.IconIndex);
            tagRoot = treeWnd.Nodes.Add("tag:", "Tagged", m_shDesktop.IconIndex, m_shDesktop.IconIndex);
        }

        //this method handles the load and selection of paths in the tree
        public TreeNode SelectPath(string path, bool expand)
        {
            // Builds the chain from the root down to the path. For example, C:\Books\Sci gives
            // C:\, C:\Books, C:\Books\Sci.
            DirectoryInfo d = new DirectoryInfo(path);
            List<string> pieces = new List<string>();
            while(d != null)
            {
                pieces.Add(d.FullName);
                d = d.Parent;
            }
            pieces.Reverse();

            TreeNode currentNode = null;
            TreeNodeCollection nodes = treeWnd.Nodes;
            foreach (string s in pieces)
            {
                // Searches the whole tree by node name and takes the first match. Filling that
                // node creates the children the next piece is looked up in.
                TreeNode[] tn = nodes.Find(s, true);
                if (tn.Length == 0)
                {
                    form.Log("error in finding treenode for path " + path,LogLevel.Error);
                    return null; //if this step can't be found we should give up.
                }

                currentNode = tn[0];
                FillShellItems(currentNode);                
                if(expand)
                currentNode.Expand();
            } 
            
            // Only an expanding call tells the form to browse. treeWnd_BeforeExpand passes false
            // so it can resolve a node without navigating.
            if(expand)
                form.BrowseToFolder(path);
            return currentNode;
        }
        
        /// <summary>
        /// Shell folders are browsed only when their path is a real directory on disk. Untagged
        /// nodes are browsed when they are tag nodes, the saved root, or existing directories, and
        /// any other selection does nothing.
        /// </summary>
        private void treeWnd_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShellItem shellItem = e.Node.Tag as ShellItem;
            if (shellItem != null)
            {
                if (Directory.Exists(shellItem.Path))
                    form.BrowseToFolder(shellItem.Path);
            }
            else
            {
                if (e.Node.Name.StartsWith("tag:"))
                {
                    form.BrowseToFolder(e.Node.Name);
                }
                else if (e.Node.Name == "saved:" || Directory.Exists(e.Node.Name))
                {
                    form.BrowseToFolder(e.Node.Name);
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer-created components before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the tree in the split container's left panel and the list in the right. The timer
        /// starts disabled until the selection handler starts it.
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewFiles = new BrightIdeasSoftware.DataListView();
            this.treeWnd = new System.Windows.Forms.TreeView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.m_timer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listViewFiles)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_timer
            // 
            this.m_timer.Enabled = false;
            // 
            // listViewFiles
            // 
            this.listViewFiles.AllowColumnReorder = true;
            this.listViewFiles.DataSource = null;
            this.listViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewFiles.EmptyListMsg = "This folder is completely empty!";
            this.listViewFiles.EmptyListMsgFont = new System.Drawing.Font("Comic Sans MS", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewFiles.FullRowSelect = true;
            this.listViewFiles.HideSelection = false;
            this.listViewFiles.Location = new System.Drawing.Point(0, 0);
            this.listViewFiles.Name = "listViewFiles";
            this.listViewFiles.ShowGroups = false;
            this.listViewFiles.Size = new System.Drawing.Size(420, 415);
            this.listViewFiles.TabIndex = 14;
            this.listViewFiles.TileSize = new System.Drawing.Size(100, 50);
            this.listViewFiles.UseCompatibleStateImageBehavior = false;
            this.listViewFiles.View = System.Windows.Forms.View.Details;
            // 
            // treeWnd
            // 
            this.treeWnd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeWnd.HideSelection = false;
            this.treeWnd.Location = new System.Drawing.Point(0, 0);
            this.treeWnd.Name = "treeWnd";
            this.treeWnd.Size = new System.Drawing.Size(212, 415);
            this.treeWnd.TabIndex = 15;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeWnd);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listViewFiles);
            this.splitContainer1.Size = new System.Drawing.Size(636, 415);
            this.splitContainer1.SplitterDistance = 212;
            this.splitContainer1.TabIndex = 16;
            // 
            // FileExplorerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(636, 415);
            this.Controls.Add(this.splitContainer1);
            this.Name = "FileExplorerControl";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
            this.TabText = "Files";
            ((System.ComponentModel.ISupportInitialize)(this.m_timer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listViewFiles)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
