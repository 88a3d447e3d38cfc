/*
 * Drives the file explorer inside a running MainForm and checks what its list shows after tree
 * selections, keys, item activation, drag and drop, saved-location menu items and tags. Each test
 * builds a fresh temporary folder with MakeFolder, works through Browse, Select and Key, and
 * compares results with Shown. Shown sorts the item texts, so only the set of entries matters.
 * Document gives the list's data side, whose rows are Library.BooksRow objects, so several tests
 * check that the list and its rows agree.
 */
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BookBrowser.Tests
{
    public class FilesTests
    {
        static FileExplorerControl Files(MainForm form)
        {
            return Ui.Get<FileExplorerControl>(form, "m_explorer");
        }

        static ExplorerDocumentListView Document(FileExplorerControl files)
        {
            return Ui.Get<ExplorerDocumentListView>(files, "m_document");
        }

        static string[] Shown(FileExplorerControl files)
        {
            // Sorting makes the comparisons independent of the list's own order;
            // HandledDocumentsSortFirstWithTheirBackColour reads Items directly where order
            // matters.
            return files.listViewFiles.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray();
        }

        /// <summary>
        /// Expands the tree down to the folder's parent and selects the folder's node, as a click
        /// does.
        /// </summary>
        static void Browse(FileExplorerControl files, string folder)
        {
            // The returned parent node's children are keyed by full path, so indexing with the
            // folder finds its node. Setting SelectedNode then goes through the tree's normal
            // selection events.
            TreeNode parent = files.SelectPath(Path.GetDirectoryName(folder), true);
            Ui.Get<TreeView>(files, "treeWnd").SelectedNode = parent.Nodes[folder];
        }

        static void Select(FileExplorerControl files, string name)
        {
            // Clearing first leaves exactly one selected item; First throws when no item has the
            // name.
            files.listViewFiles.SelectedItems.Clear();
            files.listViewFiles.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
        }

        static void Key(FileExplorerControl files, Keys key)
        {
            Ui.Call(files.listViewFiles, "OnKeyUp", new KeyEventArgs(key));
        }

        static string MakeFolder(params string[] entries)
        {
            string folder = Ui.TempFolder();
            foreach (string entry in entries)
            {
                // A trailing slash marks a folder; any other entry becomes a file whose content is
                // its own name.
                if (entry.EndsWith("/"))
                    Directory.CreateDirectory(Path.Combine(folder, entry));
                else
                    File.WriteAllText(Path.Combine(folder, entry), entry);
            }
            return folder;
        }

        [Fact]
        public void BrowsingAFolderInTheTreeListsOnlyItsEntriesEvenWithLikeCharactersInItsName()
        {
            // The odd names hold quote, bracket, asterisk and percent characters, which DataColumn
            // expressions treat specially in strings and LIKE patterns. Since a'b is also a prefix
            // of the longer name, any looser match would pick up the other folder's file.
            string parent = MakeFolder("a'b[c]*d%e/", "a'b/", "plain/");
            File.WriteAllText(Path.Combine(parent, "a'b[c]*d%e", "one.pdf"), "");
            File.WriteAllText(Path.Combine(parent, "a'b", "two.txt"), "");
            File.WriteAllText(Path.Combine(parent, "plain", "three.txt"), "");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                // Plain and a'b are browsed first, so the odd folder is listed after other
                // listings; going back to a'b must then show only two.txt.
                Browse(files, Path.Combine(parent, "plain"));
                Browse(files, Path.Combine(parent, "a'b"));
                Browse(files, Path.Combine(parent, "a'b[c]*d%e"));
                Assert.Equal(new[] { "one.pdf" }, Shown(files));
                Browse(files, Path.Combine(parent, "a'b"));
                Assert.Equal(new[] { "two.txt" }, Shown(files));
                // The document's displayed rows must agree with the list items, not only the item
                // texts.
                Assert.Equal(new[] { "two.txt" }, Document(files).GetDisplayedRows().Select(r => r.Title));
            });
        }

        [Fact]
        public void OpeningAFolderRowListsThatFolderAndBackListsTheParent()
        {
            string folder = MakeFolder("inner/", "top.pdf");
            File.WriteAllText(Path.Combine(folder, "inner", "deep.pdf"), "");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                // Back and F5 come before any folder is browsed, so they must cope with no current
                // folder.
                Key(files, Keys.Back);
                Key(files, Keys.F5);
                Browse(files, folder);
                Select(files, "inner");
                // Raises the list's item activation for the selected folder row; the listing must
                // switch to inner.
                Ui.Call(files.listViewFiles, "OnItemActivate", System.EventArgs.Empty);
                Assert.Equal(new[] { "deep.pdf" }, Shown(files));

                // Back returns to the folder the row was opened from, listing both its folder and
                // its file.
                Key(files, Keys.Back);
                Assert.Equal(new[] { "inner", "top.pdf" }, Shown(files));
            });
        }

        [Fact]
        public void F5ReadsTheFolderAgain()
        {
            string folder = MakeFolder("old.pdf", "kept.txt");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                Browse(files, folder);
                File.Delete(Path.Combine(folder, "old.pdf"));
                File.WriteAllText(Path.Combine(folder, "new.pdf"), "");
                // Selecting the same folder again keeps the listing read earlier, so the deleted
                // old.pdf still shows and new.pdf does not; only F5 rereads the disk.
                Browse(files, folder);
                Assert.Equal(new[] { "kept.txt", "old.pdf" }, Shown(files));

                Key(files, Keys.F5);
                Assert.Equal(new[] { "kept.txt", "new.pdf" }, Shown(files));
            });
        }

        [Fact]
        public void DroppingOneDocumentOpensItsFolderAndSelectsItOneFolderOpensItAndTwoItemsAreRefused()
        {
            string folder = MakeFolder("a.txt", "b.pdf", "sub/");
            File.WriteAllText(Path.Combine(folder, "sub", "c.pdf"), "");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                DragEventArgs drop = Drop(Path.Combine(folder, "b.pdf"));
                // DragEnter sets the effect on the args; Copy means the single path is accepted.
                Ui.Call(files, "FileExplorerControl_DragEnter", files, drop);
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                // Dropping a file opens its folder and selects the dropped file's row.
                Ui.Call(files, "FileExplorerControl_DragDrop", files, drop);
                Assert.Equal(new[] { "a.txt", "b.pdf", "sub" }, Shown(files));
                Assert.Equal(Path.Combine(folder, "b.pdf"), Document(files).GetSelectedRow().Filename);

                // A dropped folder is opened itself, not its parent.
                Ui.Call(files, "FileExplorerControl_DragDrop", files, Drop(Path.Combine(folder, "sub")));
                Assert.Equal(new[] { "c.pdf" }, Shown(files));

                DragEventArgs two = Drop(Path.Combine(folder, "a.txt"), Path.Combine(folder, "b.pdf"));
                Ui.Call(files, "FileExplorerControl_DragEnter", files, two);
                // Two paths are refused at DragEnter: the effect stays None.
                Assert.Equal(DragDropEffects.None, two.Effect);
            });
        }

        internal static DragEventArgs Drop(params string[] paths)
        {
            // Builds FileDrop data holding the paths, with key state and point 0, all effects
            // allowed and None as the starting effect. A handler that sets Copy therefore shows up
            // in Effect.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
        }

        [Fact]
        public void SavedLocationsListTheSavedFoldersOnceAndUnsaveRemovesThem()
        {
            string folder = MakeFolder("saved.pdf");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                TreeView tree = Ui.Get<TreeView>(files, "treeWnd");
                ToolStripItemCollection menu = Ui.Get<ContextMenuStrip>(files, "tagMenuStrip").Items;
                Browse(files, folder);
                // The first menu item is clicked twice for the same folder, yet the saved root
                // must hold a single node, named by the folder's path.
                menu[0].PerformClick();
                menu[0].PerformClick();
                TreeNode savedRoot = tree.Nodes["saved:"];
                Assert.Equal(new[] { folder }, savedRoot.Nodes.Cast<TreeNode>().Select(n => n.Name));

                // Browsing elsewhere first shows that selecting the saved root lists the saved
                // folder's files, and that F5 keeps that listing.
                Browse(files, Path.GetDirectoryName(folder));
                tree.SelectedNode = savedRoot;
                Assert.Equal(new[] { "saved.pdf" }, Shown(files));
                Key(files, Keys.F5);
                Assert.Equal(new[] { "saved.pdf" }, Shown(files));

                tree.SelectedNode = savedRoot.Nodes[0];
                // With the saved folder's node selected, the second menu item removes it from the
                // tree.
                menu[1].PerformClick();
                Assert.Empty(savedRoot.Nodes);
            });
        }

        [Fact]
        public void SavedLocationsAreKeptAcrossARestart()
        {
            string folder = MakeFolder();
            Ui.WithApp(form =>
            {
                // The first run stores the location; a second, separate run must read it back.
                Files(form).UpdateSavedLocations(new System.Collections.Generic.List<string> { folder });
            });
            Ui.WithApp(form =>
            {
                Assert.Contains(folder, Files(form).GetSavedLocations());
                // Saving an empty list and clearing the tree's saved nodes leaves no entry behind
                // for other tests.
                Files(form).UpdateSavedLocations(new System.Collections.Generic.List<string>());
                Ui.Get<TreeView>(Files(form), "treeWnd").Nodes["saved:"].Nodes.Clear();
            });
        }

        [Fact]
        public void ATagNodeListsOnlyTheTaggedFiles()
        {
            string folder = MakeFolder("tagged.pdf", "other.pdf");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                Browse(files, folder);
                // Adding the same tag twice must leave it once in Tags, after the dir: line for
                // the folder; see Library.AddTag.
                files.AddFile(Path.Combine(folder, "tagged.pdf"), "tag:favourite");
                files.AddFile(Path.Combine(folder, "tagged.pdf"), "tag:favourite");
                // AddTag creates a child node named tag:favourite under the tag: root, which the
                // next lines select.
                files.AddTag("Favourite", "tag:favourite");
                TreeView tree = Ui.Get<TreeView>(files, "treeWnd");
                tree.SelectedNode = tree.Nodes["tag:"].Nodes["tag:favourite"];
                Assert.Equal(new[] { "tagged.pdf" }, Shown(files));
                Assert.Equal("dir:" + folder + "\ntag:favourite\n", Document(files).GetDisplayedRows()[0].Tags);
            });
        }

        [Fact]
        public void SelectingADocumentPreviewsItAndAFolderDoesNot()
        {
            string folder = MakeFolder("sub/");
            // The sample PDF from the test data gives the preview a real document to open.
            File.Copy("Data/sample.pdf", Path.Combine(folder, "sample.pdf"));
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                Browse(files, folder);
                Select(files, "sub");
                // Selecting a folder leaves the preview on its default tab text.
                Assert.Equal("Preview", preview.TabText);
                Select(files, "sample.pdf");
                // Selecting the PDF must end with the tab titled by the file name.
                Assert.True(Ui.Pump(() => preview.TabText == "sample.pdf"));
            });
        }

        [Fact]
        public void TheListsCallsFollowTheSelection()
        {
            string folder = MakeFolder("a.pdf", "b.pdf", "sub/");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                ExplorerDocumentListView document = Document(files);
                Browse(files, folder);
                // The explorer's document wraps this same ListView and is what the form reports as
                // its selected document.
                Assert.Same(files.listViewFiles, document.GetListView());
                Assert.Same(form.GetSelectedDoc(), document);

                Select(files, "b.pdf");
                Library.BooksRow row = document.GetSelectedRow();
                Assert.Equal(Path.Combine(folder, "b.pdf"), row.Filename);
                Assert.Equal(new[] { row }, document.GetSelectedRows());
                // Both binding sources follow the selection: the first sits on the Books row, the
                // second on its BookInfo row through Books_BookInfo.
                Assert.Same(row, ((DataRowView)document.GetBindingSource().Current).Row);
                Assert.Same(row.GetBookInfoRows()[0], ((DataRowView)document.GetBindingSource2().Current).Row);

                Select(files, "sub");
                // A folder item has no Books row, so the selected row is null.
                Assert.Null(document.GetSelectedRow());

                // Clear empties the library's Books table and the list together.
                document.Clear();
                Assert.Equal(0, document.GetLibrary().Books.Rows.Count);
                Assert.Empty(Shown(files));
            });
        }

        [Fact]
        public void HandledDocumentsSortFirstWithTheirBackColour()
        {
            // c.PDF checks that the extension test ignores case, as in Library.IsHandledFileType;
            // a.zip and folder b are not handled.
            string folder = MakeFolder("a.zip", "b/", "c.PDF", "d.txt");
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Files(form);
                Browse(files, folder);
                ListViewItem[] items = files.listViewFiles.Items.Cast<ListViewItem>().ToArray();
                // Only the first two items are compared, and they are sorted first, so their order
                // among themselves does not matter.
                Assert.Equal(new[] { "c.PDF", "d.txt" }, items.Take(2).Select(i => i.Text).OrderBy(t => t));
                // Handled documents take GhostWhite as back colour; every item after them must
                // have a different one.
                Assert.All(items.Take(2), i => Assert.Equal(Color.GhostWhite, i.BackColor));
                Assert.All(items.Skip(2), i => Assert.NotEqual(Color.GhostWhite, i.BackColor));
            });
        }
    }
}
