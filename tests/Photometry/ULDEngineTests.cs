/*
 * Checks that ULDEngine turns a luminaire article into a Product XML and delivers it to the
 * project, the user database and a file, and that a LUMsearch article is not sent. The article is
 * first stored through DBA and read back. Each test instance gets its own temp folder with the
 * catalogue database, and the DIALUX_INBOX variable points at an Inbox under that folder. Dispose
 * undoes the setup in reverse order. SaveArticle builds the product tree, LoadArticle stores it
 * and reads it back, Arrived picks the delivered XML for one target, and AssertIsTheArticle checks
 * the values SaveArticle set.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Structure;
using Xunit;

namespace Tests.Photometry
{
    /// <summary>
    /// An article saved through DBA in a catalogue database made from the template, with the
    /// example LDT as its photometry, is loaded again and sent as ULD to the host's project, its
    /// user database and a file. The host stand-in's inbox (DIALUX_INBOX) shows what arrived.
    /// Shares a collection with the photometry tests: both use the static ToolSettingsAccess.
    /// </summary>
    [Collection("ToolSettingsAccess")]
    public class ULDEngineTests : IDisposable
    {
        /// <summary>
        /// Language id under which the default name, number and lamp name are set and under which
        /// the article is read back.
        /// </summary>
        private const int Lcid = 0;
        private const int German = 1031;
        /// <summary>
        /// A fresh Guid in "N" form makes the folder unique to this instance, so no two runs share
        /// a database or an inbox.
        /// </summary>
        private readonly string m_Folder;
        /// <summary>
        /// Only the path is set here; LumSearchPhotometryIsNotSent accepts that the directory may
        /// never be created when nothing is sent.
        /// </summary>
        private readonly string m_Inbox;
        private readonly DBA m_Dba;

        public ULDEngineTests()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "uld-engine-" + Guid.NewGuid().ToString("N"));
            m_Inbox = Path.Combine(m_Folder, "Inbox");
            Directory.CreateDirectory(m_Folder);
            // The variable is process-wide, so Dispose clears it again.
            Environment.SetEnvironmentVariable("DIALUX_INBOX", m_Inbox);

            string database = Path.Combine(m_Folder, "Catalogue.dxb");
            Helper.CreateNewDatabaseFromTemplate(database, true);
            m_Dba = new DBA(database);
            // The connection stays open for the whole test; SaveArticle and LoadArticle both need
            // it.
            m_Dba.OpenDBConnection();
        }

        public void Dispose()
        {
            // The connection is closed before the folder is deleted, so the database file inside
            // it is no longer held open.
            m_Dba.CloseDBConnection();
            Environment.SetEnvironmentVariable("DIALUX_INBOX", null);
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A luminaire: one case (shape), one light-emitting surface with the LDT, and under it an
        /// equipment with one 2000 lm lamp.
        /// </summary>
        private int SaveArticle(string ldcFileName)
        {
            // These lamp values come back in the LampData element checked by AssertIsTheArticle
            // (flux 2000, name "LED 20W").
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 2000, Power = 20, CorrectionFactor = 1, ColorIndex = 80 } };
            lamp.SetName(Lcid, "LED 20W");
            m_Dba.SaveLamp(lamp, true);
            // The lamp is saved first so it has an ID, then marked LinkOnly so the luminaire
            // refers to the stored lamp.
            lamp.LinkOnly = true;

            var lampCombi = new GeometryCombi();
            // NoLamps = 1 is what AssertIsTheArticle expects in LampData.
            lampCombi.Geometries.Add(new Equipment { NoLamps = 1, TotalLoad = 20 });
            lampCombi.Geometries.Add(lamp);

            var surface = new PhotometricGeometry();
            // The content is always the example LDT; only the file name differs between the two
            // tests.
            surface.LDC = new global::Structure.File(PhotometryCorrectionTests.Example("Sample.ldt")) { FileName = ldcFileName };
            var leoCombi = new GeometryCombi();
            leoCombi.Geometries.Add(surface);
            // The lamp combi sits under the light-emitting surface's combi, one level below the
            // surface itself.
            leoCombi.GeometryCombis.Add(lampCombi);

            var article = new Article { Manufacturer = "Example Lighting", InternalIdentifier = "EX-001" };
            article.SetName(Lcid, "Example Downlight");
            article.SetName(German, "Beispiel-Downlight");
            article.SetNumber(Lcid, "DL-100");
            // Set after all names, so both the default and the German name are saved;
            // AssertIsTheArticle expects both in the XML.
            article.SetTranslationSavingMode(true);
            article.Geometries.Add(new Geometry { SizeX = 0.2, SizeZ = 0.1 });
            article.GeometryCombis.Add(leoCombi);
            // Returns the new article id, which LoadArticle reads back.
            return m_Dba.SaveSimpleLuminaire(article, true);
        }

        private Article LoadArticle(string ldcFileName)
        {
            // The ULD is built from what the database returns, not from the object that was saved.
            return m_Dba.GetLuminaireUsingFileCache(SaveArticle(ldcFileName), Lcid);
        }

        private XElement Arrived(string sentTo)
        {
            // Loads every XML in the inbox and keeps those whose SentTo matches; Assert.Single
            // fails on none or on duplicates.
            var sent = Directory.GetFiles(m_Inbox, "*.xml").Select(XElement.Load).Where(product => (string)product.Attribute("SentTo") == sentTo).ToList();
            Assert.Single(sent);
            return sent[0];
        }

        private static void AssertIsTheArticle(XElement product)
        {
            Assert.Equal("Product", product.Name.LocalName);
            Assert.Equal("Example Lighting", (string)product.Attribute("Manufacturer"));
            Assert.Equal("Example Downlight", product.Elements("ArticleName").Single(name => (int)name.Attribute("Language") == Lcid).Value);
            Assert.Equal("Beispiel-Downlight", product.Elements("ArticleName").Single(name => (int)name.Attribute("Language") == German).Value);
            Assert.Equal("DL-100", product.Elements("ArticleNo").Single(number => (int)number.Attribute("Language") == Lcid).Value);
            var leo = product.Element("DataItem").Element("LightEmittingObj");
            // The photometry travels as Base64 and must decode to the example file byte for byte.
            Assert.Equal(PhotometryCorrectionTests.Example("Sample.ldt"), Convert.FromBase64String(leo.Element("Photometry").Value));
            Assert.Equal(79.7, (double)leo.Attribute("EtaA"));
            var lampData = leo.Element("LampData");
            Assert.Equal(2000, (double)lampData.Attribute("Flux"));
            Assert.Equal(1, (int)lampData.Attribute("NoLamps"));
            Assert.Equal("LED 20W", lampData.Element("Name").Value);
        }

        [Fact]
        public void ArticleFromTheDatabaseArrivesInProjectUserDatabaseAndFile()
        {
            Article article = LoadArticle("Sample.ldt");
            // TestULD must accept the article before any send is tried.
            Assert.True(ULDEngine.TestULD(article));

            ULDEngine.CreateULDAndSendToProject(article);
            var project = Arrived("Project");
            AssertIsTheArticle(project);
            // The project copy also carries the stored article's id.
            Assert.Equal(article.ID, (int)project.Attribute("ArticleID"));

            ULDEngine.CreateULDAndSendToUserDatabase(article);
            AssertIsTheArticle(Arrived("UserDatabase"));

            string uldFile = Path.Combine(m_Folder, "Article.uld");
            // Saved in the test folder, so Dispose removes it.
            ULDEngine.CreateULDAndSaveToFile(article, uldFile);
            AssertIsTheArticle(XElement.Load(uldFile));

            // A test send goes to the project under a negative article id.
            ULDEngine.CreateTestULDAndSendToProject(article);
            // The inbox still holds the earlier project file, so the test send is picked by file
            // name pattern and its negative ArticleID.
            var test = Directory.GetFiles(m_Inbox, "*-Project-*.xml").Select(XElement.Load).Single(product => (int)product.Attribute("ArticleID") < 0);
            AssertIsTheArticle(test);
        }

        [Fact]
        public void LumSearchPhotometryIsNotSent()
        {
            // A light-emitting surface whose LDC is named "empty" carries LUMsearch photometry.
            Article article = LoadArticle("empty");
            // Both checks must agree: the article is recognised as LUMsearch and fails TestULD.
            Assert.True(ULDEngine.IsLUMsearchArticle(article));
            Assert.False(ULDEngine.TestULD(article));

            ULDEngine.CreateULDAndSendToProject(article);
            ULDEngine.CreateULDAndSendToUserDatabase(article);
            // Passes when the inbox was never created or is empty, so neither send delivered
            // anything.
            Assert.False(Directory.Exists(m_Inbox) && Directory.GetFiles(m_Inbox).Length > 0);
        }
    }
}
