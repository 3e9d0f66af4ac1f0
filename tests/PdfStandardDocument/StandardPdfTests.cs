/*
 * Tests write catalogue data sheets through StandardPdf and read the resulting PDFs back as plain
 * text with the pdftotext tool. The ExampleDatabase fixture builds the example catalogue database
 * once for the class by running the CatalogueExample assembly's entry point with a fresh temporary
 * path. Each test's Pdf helper opens a DBA on that database, runs a job that writes the PDF,
 * closes the connection, and returns the extracted text for assertions on names, descriptions,
 * manufacturer details and sizes. Because StandardPdf keeps font and article state in static
 * fields, some tests reset or set that state on purpose, by reflection or by creating an instance
 * just to assign Font.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using PdfStandardDocument;
using Structure;
using Xunit;

namespace Tests.PdfStandardDocument
{
    /// <summary>A catalogue database made by the 005 example (DL-100, DL-200, PL-300; LED 20W, LED 35W), made once.</summary>
    public class ExampleDatabase
    {
        public ExampleDatabase()
        {
            // A new folder for each fixture keeps concurrent or repeated runs from sharing a
            // database file.
            var folder = Path.Combine(Path.GetTempPath(), "pdf-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            DatabasePath = Path.Combine(folder, "Catalogue.dxb");
            // The example program receives the database path as its only command-line argument and
            // creates the database there.
            Assembly.Load("CatalogueExample").EntryPoint.Invoke(null, new object[] { new[] { DatabasePath } });
        }

        public string DatabasePath { get; private set; }
    }

    /// <summary>
    /// The data sheets written through fop and read back with pdftotext. One class, because
    /// StandardPdf keeps the font and the articles in static fields.
    /// </summary>
    public class StandardPdfTests : IClassFixture<ExampleDatabase>
    {
        private readonly string _database;

        public StandardPdfTests(ExampleDatabase database)
        {
            _database = database.DatabasePath;
        }

        private static readonly ManuInfoFallback Fallback = new ManuInfoFallback
        {
            Name = "Fallback Lighting", Adress = "2 Fallback Road", Mail = "mail@fallback.example", Url = "http://fallback.example/"
        };

        private static Translation Texts()
        {
            return new Translation
            {
                NoticeCreatedByDial = "Made with the catalogue", NoticeDesignSpecification = "Design specification",
                PdfEquipmentSingleHeadline = "Equipment", PdfTextFlux = "Luminous flux", PdfTextPower = "Power",
                PdfTextDimensionsLWH = "Dimensions L x W x H", BallastNone = "no ballast"
            };
        }

        /// <summary>Runs the job on the example database and gives the PDF's text.</summary>
        private string Pdf(Action<StandardPdf, DBA, string> job, string database = null)
        {
            // Unique file name per call, so PDFs from different tests never overwrite each other.
            var pdf = Path.Combine(Path.GetTempPath(), "datasheet-" + Guid.NewGuid().ToString("N") + ".pdf");
            var dba = new DBA(database ?? _database);
            dba.OpenDBConnection();
            try
            {
                job(new StandardPdf { Translation = Texts(), Font = "Arial" }, dba, pdf);
            }
            finally
            {
                // The connection is closed even when the job throws, before the file check can
                // fail.
                dba.CloseDBConnection();
            }
            Assert.True(System.IO.File.Exists(pdf));
            // The argument "-" makes pdftotext write the text to standard output, which is read to
            // the end before waiting for the process, so a full output pipe cannot block it. Pages
            // come out separated by form feeds.
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            var text = pdftotext.StandardOutput.ReadToEnd();
            pdftotext.WaitForExit();
            return text;
        }

        private static List<Article> Articles(DBA dba, params string[] numbers)
        {
            // Maps each article number to its node id; a duplicate number would make ToDictionary
            // throw, and an unknown number throws on lookup below.
            var ids = dba.GetLuminaireTable().Rows.Cast<DataRow>().ToDictionary(row => (string)row["InternalIdentifier"], row => (int)row["ArticleNodeID"]);
            return numbers.Select(number => dba.GetLuminaireUsingFileCache(ids[number], 0)).ToList();
        }

        private static List<LampGeometry> Lamps(DBA dba)
        {
            // Loads every lamp of the database in full, one by one through the file cache, by the
            // ID column of the lamp list.
            return dba.GetLampList(0, false, false).Rows.Cast<DataRow>().Select(row => dba.GetLampUsingFileCache(Convert.ToInt32(row["ID"]), 0)).ToList();
        }

        [Theory]
        [InlineData(2057, "Downlight DL-100", "Recessed LED downlight with a wide beam.", "1 Example Street, Exampletown")]
        [InlineData(1031, "Einbaudownlight DL-200", "LED-Einbaudownlight, Lichtverteilung als IES.", "Beispielstraße 1, Beispielstadt")]
        public void CreatePdfShowsTheArticlesAndTheManufacturer(int lcid, string name, string description, string adress)
        {
            // 2057 and 1031 are the English and German LCIDs, so the same two articles yield the
            // name, description and address of that language.
            var text = Pdf((pdf, dba, file) => pdf.CreatePdf(Articles(dba, "DL-100", "DL-200"), lcid, dba, file, Fallback));

            Assert.Contains(name, text);
            Assert.Contains(description, text);
            Assert.Contains("DL-100", text);
            Assert.Contains("DL-200", text);
            Assert.Contains("1 x LED 20W, 2000 lm", text);
            Assert.Contains("Example Lighting", text);
            Assert.Contains(adress, text);
            // One notice per page, so the two articles fill two pages.
            Assert.Equal(2, text.Split('\f').Count(page => page.Contains("Made with the catalogue")));
            var folder = Path.GetDirectoryName(typeof(StandardPdf).Assembly.Location);
            // The temporary stylesheet must not be left next to the library after rendering.
            Assert.False(System.IO.File.Exists(Path.Combine(folder, "StandardDatasheetStyle.xsl")));
        }

        [Fact]
        public void APhotometryInANestedCombinationGivesTheNoticeOfSeveralPhotometries()
        {
            var text = Pdf((pdf, dba, file) =>
            {
                var articles = Articles(dba, "DL-100");
                var nested = new GeometryCombi();
                nested.Geometries.Add(new PhotometricGeometry { ID = 99999 });
                // A photometric geometry inside a combination nested in the first combination of
                // DL-100 is enough to trigger the notice.
                articles[0].GeometryCombis[0].GeometryCombis.Add(nested);
                pdf.Translation.NoticeLdcPart = "Each part has its own light distribution";
                pdf.CreatePdf(articles, 2057, dba, file, Fallback);
            });

            Assert.Contains("Each part has its own light distribution", text);
        }

        [Fact]
        public void ARenderingThatFailsReachesTheCaller()
        {
            // The folder does not exist, so writing the PDF must fail.
            var file = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"), "datasheet.pdf");
            var dba = new DBA(_database);
            dba.OpenDBConnection();
            try
            {
                // The exception has to reach the caller, not be swallowed inside CreatePdf.
                Assert.ThrowsAny<Exception>(() => new StandardPdf { Translation = Texts(), Font = "Arial" }.CreatePdf(Articles(dba, "DL-100"), 2057, dba, file, Fallback));
            }
            finally
            {
                dba.CloseDBConnection();
            }
            // A failed rendering leaves no partial file behind.
            Assert.False(System.IO.File.Exists(file));
        }

        [Fact]
        public void CreateLampPdfListsTheLampData()
        {
            // As the first data sheet of a new process: no font set, no article data sheet made before.
            typeof(StandardPdf).GetField("_articles", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Resetting the static article field and clearing Font reproduce a process whose first
            // sheet is a lamp sheet.
            var text = Pdf((pdf, dba, file) =>
            {
                pdf.Font = string.Empty;
                pdf.CreateLampPdf(Lamps(dba), 2057, dba, file, Fallback);
            });

            Assert.Contains("LED 20W", text);
            Assert.Contains("LED 35W", text);
            Assert.Contains("Luminous flux", text);
            // The flux of the 35 W lamp.
            Assert.Contains("3500 lm", text);
            Assert.Contains("Dimensions L x W x H", text);
            Assert.Contains("Example Lighting", text);
        }

        [Fact]
        public void DatabaseWithoutManufacturerInfoTakesTheFallback()
        {
            var empty = Path.Combine(Path.GetDirectoryName(_database), "Empty.dxb");
            // The template database has no manufacturer rows, so the fallback's name and address
            // must appear.
            Helper.CreateNewDatabaseFromTemplate(empty, true);
            // The lamp exists only in memory, so the sheet cannot depend on lamps stored in the
            // database.
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 1200, Power = 12 } };
            lamp.SetName(0, "Spare lamp");

            var text = Pdf((pdf, dba, file) => pdf.CreateLampPdf(new List<LampGeometry> { lamp }, 2057, dba, file, Fallback), empty);

            Assert.Contains("Spare lamp", text);
            Assert.Contains("Fallback Lighting", text);
            Assert.Contains("2 Fallback Road", text);
        }

        [Fact]
        public void UpwardMountingRotatesTheSizes()
        {
            List<Article> articles = null;
            var text = Pdf((pdf, dba, file) =>
            {
                articles = Articles(dba, "PL-300");
                articles[0].MountingNode.DialuxMountingType = MountingType.Upward;
                pdf.CreatePdf(articles, 2057, dba, file, Fallback);
            });

            // CreatePdf rotates the sizes of the article object it was given, so the change can be
            // read from the list afterwards.
            var size = articles[0].Geometries[0];
            Assert.Equal(new[] { 0.2, 0.1, 0.2 }, new[] { size.SizeX, size.SizeY, size.SizeZ });
            // Sizes are held in metres and printed in millimetres: 0.2 m becomes 200 mm.
            Assert.Contains("200 x 100 x 200 mm", text);
        }

        [Fact]
        public void PicturesAreFittedInto250Pixels()
        {
            using (var wide = new Bitmap(500, 250))
            using (var small = new Bitmap(100, 80))
            using (var fitted = Image.FromStream(new MemoryStream(StandardPdf.GetImageByteArrayForPdf(wide, 250, 250))))
            using (var kept = Image.FromStream(new MemoryStream(StandardPdf.GetImageByteArrayForPdf(small, small.Width, small.Height))))
            {
                // 500 x 250 is scaled by 250 / 500 = 0.5 to fit the 250 pixel box, which keeps the
                // aspect ratio: 250 x 125.
                Assert.Equal(new Size(250, 125), fitted.Size);
                // Bounds equal to the image size leave it unchanged.
                Assert.Equal(new Size(100, 80), kept.Size);
            }
        }

        [Fact]
        public void TheFontIsChosenByTheLanguage()
        {
            // ReplaceXslFont is private and static, so it is reached by reflection.
            var replace = typeof(StandardPdf).GetMethod("ReplaceXslFont", BindingFlags.NonPublic | BindingFlags.Static);
            Func<int, string> font = lcid => (string)replace.Invoke(null, new object[] { lcid, "font-family=\"Arial\"" });

            // The instance is created only to set the static font; an empty font lets the language
            // pick its own.
            new StandardPdf { Font = string.Empty };
            Assert.Equal("font-family=\"MS Mincho\"", font(Languages.Japanese));
            Assert.Equal("font-family=\"PMingLiU\"", font(Languages.ChineseSimplified));
            Assert.Equal("font-family=\"Batang\"", font(Languages.Korean));
            // 1049 has no font of its own here and gets the default sans-serif font.
            Assert.Equal("font-family=\"DejaVu Sans\"", font(1049));
            // A set font wins over the language's own font.
            new StandardPdf { Font = "Verdana" };
            Assert.Equal("font-family=\"Verdana\"", font(Languages.Japanese));
        }
    }
}
