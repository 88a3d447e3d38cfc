/*
 * Holds the document catalogue as a typed DataSet. Books has one row per file, keyed by its full
 * path; BookInfo holds that file's bookmarks; Books_BookInfo joins the two on Filename. AddFile
 * creates a Books row and its BookInfo row together, and GetBookInfoRows and the tests rely on
 * that pairing. AddTag and IsHandledFileType keep no state: one edits the newline-separated Tags
 * text, the other sorts file extensions into handled and not handled.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace BookBrowser
{
    /// <summary>
    /// The documents known to a window: Books, a row a file keyed by its path, and BookInfo, the
    /// bookmarks of each book, joined by the Books_BookInfo relation.
    /// </summary>
    public class Library : DataSet
    {
        public readonly BooksDataTable Books = new BooksDataTable();
        public readonly BookInfoDataTable BookInfo = new BookInfoDataTable();

        public Library()
        {
            DataSetName = "Library";
            Tables.Add(Books);
            Tables.Add(BookInfo);
            // The last argument, false, creates no constraints, so BookInfo.Filename is neither
            // unique nor required to match a Books row; the relation only serves GetChildRows.
            Relations.Add(new DataRelation("Books_BookInfo", Books.Columns["Filename"], BookInfo.Columns["Filename"], false));
        }

        /// <summary>
        /// The row of the file, added with its BookInfo row when it is new; its title is the file's
        /// name.
        /// </summary>
        public BooksRow AddFile(string filename)
        {
            // Find searches the primary key set in BooksDataTable, so a second call for the same
            // path returns the existing row and adds nothing.
            BooksRow row = (BooksRow)Books.Rows.Find(filename);
            if (row == null)
            {
                row = (BooksRow)Books.NewRow();
                row.Filename = filename;
                // Path.GetFileName keeps the extension, so C:\books\a.pdf gets the title a.pdf.
                row.Title = Path.GetFileName(filename);
                Books.Rows.Add(row);
                // Values fill columns in order, so the path goes into Filename and Bookmarks takes
                // its default empty string; each file added here gets exactly one BookInfo row.
                BookInfo.Rows.Add(filename);
            }
            return row;
        }

        /// <summary>
        /// Tags are lines; the tag is appended as a line of its own unless it is there already.
        /// </summary>
        public static string AddTag(string tags, string tag)
        {
            // Split keeps the empty piece after a trailing newline, so tags should be empty or end
            // in a newline. For example, "dir:x\n" plus "tag:f" gives "dir:x\ntag:f\n", and a
            // second call returns that unchanged. An empty tag always matches that empty piece, so
            // it is never added.
            return tags.Split('\n').Contains(tag) ? tags : tags + tag + "\n";
        }

        public static bool IsHandledFileType(string ext, bool viewOfficeDocs)
        {
            // The extension includes its dot and is compared case-insensitively, so ".PDF" counts;
            // the office formats count only when viewOfficeDocs is true.
            switch (ext.ToLowerInvariant())
            {
                case ".pdf":
                case ".chm":
                case ".txt":
                    return true;
                case ".doc":
                case ".docx":
                case ".xls":
                case ".xlsx":
                case ".ppt":
                case ".pptx":
                    return viewOfficeDocs;
                default:
                    return false;
            }
        }

        public class BooksDataTable : DataTable
        {
            public BooksDataTable() : base("Books")
            {
                // Columns.Add returns the new column, which becomes the key: Filename is unique
                // and non-null, and it is what Rows.Find in AddFile searches.
                PrimaryKey = new[] { Columns.Add("Filename", typeof(string)) };
                Columns.Add("Title", typeof(string));
                // Year and Tags default to an empty string, so their string casts work on fresh
                // rows; Title and Image have no default, and AddFile sets Title.
                Columns.Add("Year", typeof(string)).DefaultValue = "";
                Columns.Add("Tags", typeof(string)).DefaultValue = "";
                Columns.Add("Image", typeof(byte[]));
            }

            /// <summary>
            /// These two overrides make NewRow and the row collection hand out BooksRow objects,
            /// which the casts in AddFile depend on.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(BooksRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BooksRow(builder);
            }
        }

        public class BookInfoDataTable : DataTable
        {
            public BookInfoDataTable() : base("BookInfo")
            {
                Columns.Add("Filename", typeof(string));
                Columns.Add("Bookmarks", typeof(string)).DefaultValue = "";
            }

            /// <summary>
            /// As in BooksDataTable, these overrides let child rows be cast to BookInfoRow in
            /// GetBookInfoRows.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(BookInfoRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BookInfoRow(builder);
            }
        }

        public class BooksRow : DataRow
        {
            internal BooksRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Filename
            {
                get { return (string)this["Filename"]; }
                set { this["Filename"] = value; }
            }

            public string Title
            {
                get { return (string)this["Title"]; }
                set { this["Title"] = value; }
            }

            public string Year
            {
                get { return (string)this["Year"]; }
                set { this["Year"] = value; }
            }

            public string Tags
            {
                get { return (string)this["Tags"]; }
                set { this["Tags"] = value; }
            }

            /// <summary>
            /// The thumbnail as PNG bytes, or null when there is none.
            /// </summary>
            public byte[] Image
            {
                // The as-cast turns the DBNull of an unset Image into null, where a plain cast
                // would throw.
                get { return this["Image"] as byte[]; }
                set { this["Image"] = value; }
            }

            public BookInfoRow[] GetBookInfoRows()
            {
                // The child rows are the BookInfo rows whose Filename equals this row's; AddFile
                // makes one, so index 0 is that file's bookmarks row.
                return GetChildRows("Books_BookInfo").Cast<BookInfoRow>().ToArray();
            }
        }

        public class BookInfoRow : DataRow
        {
            internal BookInfoRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Bookmarks
            {
                get { return (string)this["Bookmarks"]; }
                set { this["Bookmarks"] = value; }
            }
        }
    }
}
