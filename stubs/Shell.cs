// Stand-in for the Windows shell namespace and system image list, which this machine does not
// have: the desktop holds the file system root and the home folder, every other item is a real
// folder, and the icons are a plainly drawn folder and file.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace BookBrowser
{
    public class ShellItem : IComparable
    {
        readonly bool m_isDesktop;

        /// <summary>
        /// The desktop, the root of the tree.
        /// </summary>
        public ShellItem()
        {
            m_isDesktop = true;
            Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            DisplayName = "Desktop";
        }

        ShellItem(string path)
        {
            Path = path;
            DisplayName = System.IO.Path.GetFileName(path.TrimEnd('/'));
            if (DisplayName.Length == 0)
                DisplayName = path;
        }

        public string DisplayName { get; private set; }
        public string Path { get; private set; }
        /// <summary>
        /// Every item, the desktop and drive root included, gets the same drawn folder index,
        /// whereas the Windows system image list gives each shell item its own icon.
        /// </summary>
        public int IconIndex { get { return SystemImageList.FolderIndex; } }
        public bool IsFolder { get { return true; } }
        public bool HasSubFolder { get { return m_isDesktop || SubFolderPaths().Any(); } }

        public ArrayList GetSubFolders()
        {
            ArrayList items = new ArrayList();
            if (m_isDesktop)
            {
                items.Add(new ShellItem(System.IO.Path.GetPathRoot(Environment.CurrentDirectory)));
                items.Add(new ShellItem(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)));
            }
            else
            {
                foreach (string path in SubFolderPaths())
                    items.Add(new ShellItem(path));
            }
            return items;
        }

        public int CompareTo(object other)
        {
            return string.Compare(DisplayName, ((ShellItem)other).DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        string[] SubFolderPaths()
        {
            try
            {
                return Directory.GetDirectories(Path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new string[0];
            }
        }
    }

    public static class SystemImageList
    {
        internal const int FolderIndex = 0;
        internal const int FileIndex = 1;
        internal static readonly ImageList Images = CreateImages();

        /// <summary>
        /// Gives the tree view behind the handle the image list that IconIndex points into.
        /// </summary>
        public static void SetTVImageList(IntPtr treeViewHandle)
        {
            ((TreeView)Control.FromHandle(treeViewHandle)).ImageList = Images;
        }

        static ImageList CreateImages()
        {
            ImageList images = new ImageList();
            images.Images.Add(DrawIcon(Color.Goldenrod));
            images.Images.Add(DrawIcon(Color.White));
            return images;
        }

        static Bitmap DrawIcon(Color fill)
        {
            Bitmap icon = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(icon))
            {
                g.FillRectangle(new SolidBrush(fill), 2, 3, 12, 10);
                g.DrawRectangle(Pens.DimGray, 2, 3, 12, 10);
            }
            return icon;
        }
    }

    public class SysImageListHelper
    {
        public SysImageListHelper(ObjectListView listView)
        {
            listView.SmallImageList = SystemImageList.Images;
        }

        /// <summary>
        /// Only two indices come back here, the folder for an existing directory and the file for
        /// anything else, whereas ObjectListView's helper fetches each path's own shell icon.
        /// </summary>
        public int GetImageIndex(string path)
        {
            return Directory.Exists(path) ? SystemImageList.FolderIndex : SystemImageList.FileIndex;
        }
    }
}
