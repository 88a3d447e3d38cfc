/*
 * Wraps an ObjectListView and a Library dataset as an IDocumentListView. A BindingSource over the
 * Books table feeds the list, and a second BindingSource over the Books_BookInfo relation shows
 * the BookInfo rows of whichever Books row is current. The row getters turn the DataRowView items
 * that binding yields back into typed BooksRow objects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace BookBrowser
{
    public class ExplorerDocumentListView : IDocumentListView
    {
        ObjectListView m_listView;
        Library m_library;
        BindingSource booksBindingSource;
        BindingSource bookInfoBindingSource;

        public ExplorerDocumentListView(ObjectListView olv, Library l)
        {
            m_listView = olv;
            m_library = l;
            // With no data member, enumerating this source yields DataRowView items in the order
            // of its current Filter and Sort. The explorer narrows the list by setting that
            // Filter.
            booksBindingSource = new BindingSource(m_library.Books, null);
            // Bound to the books source through the relation name, so it lists only the BookInfo
            // rows related to the current Books row.
            bookInfoBindingSource = new BindingSource(booksBindingSource, "Books_BookInfo");
            // Mono's BindingSource reads a related list only when it is initialised; doing so at
            // each move of the current row makes the BookInfo binding follow it.
            booksBindingSource.CurrentChanged += (sender, e) =>
            {
                ((System.ComponentModel.ISupportInitialize)bookInfoBindingSource).BeginInit();
                ((System.ComponentModel.ISupportInitialize)bookInfoBindingSource).EndInit();
            };
        }

        /// <summary>
        /// Adds the Title column, which carries the icon, and the Year column, which shows the last
        /// access time; tiles are drawn by the renderer, tileWidth wide.
        /// </summary>
        public static void InitializeListView(ObjectListView olv, ImageList smallImageList, ImageList largeImageList, BaseRenderer renderer, int tileWidth)
        {
            OLVColumn title = new OLVColumn { Text = "Title", AspectName = "Title", Width = 300 };
            OLVColumn year = new OLVColumn { Text = "Last Access", AspectName = "Year", Width = 120 };
            olv.AllColumns.AddRange(new[] { title, year });
            olv.Columns.AddRange(new ColumnHeader[] { title, year });
            olv.SmallImageList = smallImageList;
            olv.LargeImageList = largeImageList;
            olv.ItemRenderer = renderer;
            // Tiles are twice as tall as they are wide; a tileWidth of 100 gives 100 by 200.
            olv.TileSize = new Size(tileWidth, tileWidth * 2);
        }

        /// <summary>
        /// Walks the binding source rather than the table, so rows hidden by the current Filter are
        /// left out.
        /// </summary>
        public List<Library.BooksRow> GetDisplayedRows()
        {
            List<Library.BooksRow> ret = new List<Library.BooksRow>();
            foreach (object it in booksBindingSource)
            {
                System.Data.DataRowView drv = it as System.Data.DataRowView;
                Library.BooksRow row = drv.Row as Library.BooksRow;
                ret.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Reads the list control's selection, which may differ from the binding source's current
        /// row. Returns an empty list when nothing is selected.
        /// </summary>
        public List<Library.BooksRow> GetSelectedRows()
        {
            List<Library.BooksRow> ret = new List<Library.BooksRow>();
            foreach (object it in m_listView.SelectedObjects)
            {
                Library.BooksRow row = ((System.Data.DataRowView)it).Row as Library.BooksRow;
                ret.Add(row);
            }
            return ret;
        }

        public Library.BooksRow GetSelectedRow()
        {
            Library.BooksRow row = null;
            if (m_listView.SelectedObject != null)
            {
                row = ((System.Data.DataRowView)m_listView.SelectedObject).Row as Library.BooksRow;
                // A row whose Filename is a folder counts as no selection, so callers get only
                // file rows or null.
                if (System.IO.Directory.Exists(row.Filename)) row = null;
            }
            return row;
        }

        /// <summary>
        /// Empties the whole Library, not just the rows the current filter shows.
        /// </summary>
        public void Clear()
        {
            m_library.Clear();
        }

        public ListView GetListView()
        {
            return m_listView;
        }

        public Library GetLibrary()
        {
            return m_library;
        }

        public BindingSource GetBindingSource()
        {
            return booksBindingSource;
        }

        public BindingSource GetBindingSource2()
        {
            return bookInfoBindingSource;
        }
    }
}
