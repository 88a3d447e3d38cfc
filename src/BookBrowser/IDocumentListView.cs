namespace BookBrowser
{
    /// <summary>
    /// A list of documents shown from a Library.
    /// </summary>
    public interface IDocumentListView
    {
        Library.BooksRow GetSelectedRow();
        Library GetLibrary();
    }
}
