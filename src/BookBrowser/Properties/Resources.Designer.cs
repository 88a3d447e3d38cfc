namespace BookBrowser.Properties
{
    /// <summary>
    /// Typed access to Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        static readonly System.Resources.ResourceManager s_resourceManager =
            new System.Resources.ResourceManager("BookBrowser.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap FillLeftHS
        {
            get { return (System.Drawing.Bitmap)s_resourceManager.GetObject("FillLeftHS"); }
        }

        internal static System.Drawing.Bitmap book_addressHS
        {
            get { return (System.Drawing.Bitmap)s_resourceManager.GetObject("book_addressHS"); }
        }
    }
}
