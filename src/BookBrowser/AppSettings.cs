using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BookBrowser
{
    public enum PdfHandlerEnum { PdfLrf, PdfTron }

    public enum LogLevel { Info, Error }

    public enum ZoomStyle { kFitPage, kFitWidth, kFitHeight, kActualSize }

    /// <summary>
    /// The user's settings, kept as XML between runs.
    /// </summary>
    public class AppSettings
    {
        public int TileWidth = 100;
        public bool ViewOfficeDocs;
        public PdfHandlerEnum PdfHandler = PdfHandlerEnum.PdfLrf;
        public List<string> SavedLocations = new List<string>();

        /// <summary>
        /// The settings in the file, or the defaults when there is none.
        /// </summary>
        public static AppSettings Load(string path)
        {
            if (!File.Exists(path))
                return new AppSettings();
            using (FileStream stream = File.OpenRead(path))
                return (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(AppSettings)).Serialize(stream, this);
        }
    }
}
