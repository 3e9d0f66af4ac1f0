// Stand-in for the maker's update library (Dial.Catalogues.Update): the release information of the
// catalogue program on the update server, an XML file (XmlSerializer, root element
// CatalogueUpdateReleaseInformation) naming the newest program version and its setup files.
namespace Dial.Catalogues.Update
{
    public class CatalogueUpdateReleaseInformation
    {
        public string Version { get; set; }

        public CatalogueUpdateFile[] UpdateFiles { get; set; }
    }
}
