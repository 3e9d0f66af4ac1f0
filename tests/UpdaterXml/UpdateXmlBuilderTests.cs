/*
 * Builds an update XML from two database entries and reads it back to check its layout. Each
 * database gets one UpdateData element, each repeating the shared executable path and arguments.
 * Builder settings are written once each under the root, with booleans as digits.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dial.Catalogues.Updater.Xml;
using Xunit;

namespace Tests.UpdaterXml
{
    public class UpdateXmlBuilderTests
    {
        [Fact]
        public void WritesOneUpdateDataPerDatabaseWithSharedValuesAndFlagsAsDigits()
        {
            var info = new UpdateInformation
            {
                CatalogueExecutablePath = "/opt/cat/StandardCatalogue.exe",
                CatalogueStartupArguments = "2057 2057",
                CatalogueUpdateInformationUrl = "file:///srv/info.xml",
                ErrorLogPath = "/tmp/err.log",
                DatabaseUpdateInformation = new[]
                {
                    new DatabaseUpdateInformation { DatabasePath = "/db/a.dxb", UpdateFolderPath = "/up/a", UpdateLabel = "A", CatalogueDatabaseUpdateIndexUrl = "file:///srv/a&b.xml" },
                    new DatabaseUpdateInformation { DatabasePath = "/db/b.dxb", UpdateFolderPath = "/up/b", UpdateLabel = "B" },
                },
            };
            string path = Path.GetTempFileName();
            // Only DeleteBackupsAfterUpdate and NumberOfDownloadRetries are set on the builder;
            // the other root values checked below are set nowhere in this test.
            new UpdateXmlBuilder(info) { DeleteBackupsAfterUpdate = false, NumberOfDownloadRetries = 5 }.Create(path);

            XElement root = XDocument.Load(path).Root;
            var data = root.Elements("UpdateData").ToList();
            Assert.Equal(2, data.Count);
            Assert.Equal(new[] { "/db/a.dxb", "/db/b.dxb" }, data.Select(d => d.Element("CatalogueDatabaseLocation").Value));
            // The '&' is escaped in the file and comes back intact on load; a database without a
            // URL still gets the element, empty.
            Assert.Equal("file:///srv/a&b.xml", data[0].Element("CatalogueDatabaseUpdateIndexUrl").Value);
            Assert.Equal("", data[1].Element("CatalogueDatabaseUpdateIndexUrl").Value);
            Assert.All(data, d => Assert.Equal("/opt/cat/StandardCatalogue.exe", d.Element("CatalogueExecutableFilename").Value));
            Assert.All(data, d => Assert.Equal("2057 2057", d.Element("CatalogueStartupArguments").Value));
            Assert.Equal("5", root.Element("NumberOfDownloadRetries").Value);
            Assert.Equal("1", root.Element("SuppressUserRequestMessages").Value);
            // false is written as 0, as true is written as 1 above.
            Assert.Equal("0", root.Element("DeleteBackupsAfterUpdate").Value);
            Assert.Equal("4000", root.Element("DelayTimeBeforeUpdaterIsClosed").Value);
            Assert.Equal("UrlmonDownloader", root.Element("DownloaderClassName").Value);
        }
    }
}
