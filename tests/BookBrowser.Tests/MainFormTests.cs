/*
 * Checks the layout a fresh MainForm starts with: the file explorer docked as the document, the
 * preview docked on the right, both visible along with the log box. It also checks the explorer
 * tree's three roots in order, where Desktop holds a node named with a forward slash.
 */
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace BookBrowser.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartsWithFilesPreviewAndLogDockedAndTheTreeRoots()
        {
            Ui.WithApp(form =>
            {
                FileExplorerControl files = Ui.Get<FileExplorerControl>(form, "m_explorer");
                PreviewControl preview = Ui.Get<PreviewControl>(form, "m_preview");
                Assert.Equal(DockState.Document, files.DockState);
                Assert.Equal(DockState.DockRight, preview.DockState);
                Assert.True(files.Visible && preview.Visible);
                Assert.True(Ui.Get<TextBox>(form, "m_logBox").Visible);

                TreeView tree = Ui.Get<TreeView>(files, "treeWnd");
                Assert.Equal(new[] { "Desktop", "Saved Locations", "Tagged" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Contains(tree.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Name == "/");
            });
        }
    }
}
