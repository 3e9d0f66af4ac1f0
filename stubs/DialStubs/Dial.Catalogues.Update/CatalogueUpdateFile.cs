// Stand-in for the maker's update library (Dial.Catalogues.Update): one file of an update on the
// update server. Stored as XML (XmlSerializer) inside the update index and the release information.
namespace Dial.Catalogues.Update
{
    public class CatalogueUpdateFile
    {
        /// <summary>
        /// Where the file lies on the update server, absolute or relative to the file that lists it.
        /// </summary>
        public string OriginUri { get; set; }

        public long OriginFileSize { get; set; }

        /// <summary>
        /// The name the downloaded file gets.
        /// </summary>
        public string FileName { get; set; }
    }
}
