namespace BookBrowser
{
    /// <summary>
    /// Typed access to Resource1.resx.
    /// </summary>
    internal class Resource1
    {
        static readonly System.Resources.ResourceManager s_resourceManager =
            new System.Resources.ResourceManager("BookBrowser.Resource1", typeof(Resource1).Assembly);

        /// <summary>
        /// The toolbar's 16x16 images side by side, in the order of their ImageIndex.
        /// </summary>
        internal static System.Drawing.Bitmap Toolbar
        {
            get { return (System.Drawing.Bitmap)s_resourceManager.GetObject("Toolbar"); }
        }
    }
}
