/*
 * Drives the window's action buttons on the shared CatalogueWindow fixture: sending to the host
 * program, photometry export, the PDF data sheet, the question asked for more than ten rows, and
 * the two links. Modal dialogs are answered by setting Answer before a click, and their titles are
 * read back from Dialogs. Sent articles land as XML files in Inbox, and every opened file or
 * address becomes one line of the file at Opened. Every test that turns HostRunning on sets it
 * back to false in a finally block, since the fixture outlives the test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Tests.CatalogueActions
{
    /// <summary>
    /// The action buttons of the catalogue window on the example articles DL-100 and
    /// PL-300 (LDT) and DL-200 (IES). The window's start deletes the PDFs of the folder, and the
    /// host stand-in and the inbox are the process's, so no other catalogue window runs meanwhile.
    /// </summary>
    [Collection("Catalogue window")]
    public class CatalogueActionTests : IClassFixture<CatalogueWindow>
    {
        private readonly CatalogueWindow _window;

        public CatalogueActionTests(CatalogueWindow window)
        {
            _window = window;
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            // Depth-first walk that yields each control before its descendants, so controls nested
            // in a dialog's panels are found too.
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
        }

        private string[] Opened()
        {
            // Before anything has been opened the record file may not exist, which reads as an
            // empty list.
            return System.IO.File.Exists(_window.Opened) ? System.IO.File.ReadAllLines(_window.Opened) : new string[0];
        }

        [Fact]
        public void SendFollowsTheHostAndDeliversTheSelectedArticles()
        {
            // The inbox is removed first, so its absence after the click below proves that nothing
            // was delivered.
            if (Directory.Exists(_window.Inbox))
            {
                Directory.Delete(_window.Inbox, true);
            }
            _window.HostRunning = false;
            _window.Select("DL-100", "DL-200", "PL-300");
            // With no host running, the send button must not even create the inbox.
            _window.Click("pbUseArticleInDx");
            Assert.False(Directory.Exists(_window.Inbox));

            _window.HostRunning = true;
            try
            {
                _window.Click("pbUseArticleInDx");
                // One XML file per selected article.
                var products = Directory.GetFiles(_window.Inbox, "*.xml").Select(XElement.Load).ToList();
                Assert.Equal(new[] { "Downlight DL-100", "Downlight DL-200", "Panel PL-300" }, products.Select(product => product.Element("ArticleName").Value).OrderBy(name => name));
                // Each product holds a single LampData with its flux; sorted as strings, "2000"
                // comes before "3500".
                Assert.Equal(new[] { "2000", "2000", "3500" }, products.Select(product => (string)product.Descendants("LampData").Single().Attribute("Flux")).OrderBy(flux => flux));
                // The photometry is embedded as Base64; decoded as ASCII, each file starts with
                // the same header text.
                Assert.All(products, product => Assert.StartsWith("Example Lighting", Encoding.ASCII.GetString(Convert.FromBase64String(product.Descendants("Photometry").Single().Value))));

                // A plain double-click on a row sends the selection as well.
                int rowTop = _window.Do(() => _window.Grid.GetRowDisplayRectangle(0, true).Top);
                _window.Raise(_window.Grid, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, rowTop + 5, 0));
                // Six files: the double-click wrote three more beside the three from the button.
                Assert.Equal(6, Directory.GetFiles(_window.Inbox, "*.xml").Length);
            }
            finally
            {
                // Reset even when an assertion fails, because the fixture and its host state go on
                // to later tests.
                _window.HostRunning = false;
            }
        }

        /// <summary>Answers the export dialog with the folder, format and rotation, then the button.</summary>
        private string Export(string format, bool rotate, DialogResult button)
        {
            // A new folder under the fixture's folder on every call keeps the results of earlier
            // exports out.
            string folder = Path.Combine(_window.Folder, "Export-" + Guid.NewGuid().ToString("N"));
            // Answer must be set before the click because the dialog is modal; it fills the one
            // text box, checks the radio button labelled with the format, sets the one check box
            // and presses the button carrying the wanted result.
            _window.Answer = dialog =>
            {
                Controls(dialog).OfType<TextBox>().Single().Text = folder;
                foreach (RadioButton choice in Controls(dialog).OfType<RadioButton>())
                {
                    choice.Checked = choice.Text == format;
                }
                Controls(dialog).OfType<CheckBox>().Single().Checked = rotate;
                Controls(dialog).OfType<Button>().Single(choice => choice.DialogResult == button).PerformClick();
            };
            _window.Click("pbExportLdt");
            // The last dialog title confirms that this click showed the export dialog.
            Assert.Equal("Export photometry", _window.Dialogs.Last());
            return folder;
        }

        [Fact]
        public void ExportWritesLdtThenTurnedIesIntoTheChosenFolderAndCancelWritesNothing()
        {
            _window.Select("DL-100", "PL-300");

            string ldt = Export("LDT", false, DialogResult.OK);
            var files = Directory.GetFiles(ldt).OrderBy(file => file).ToList();
            // File names start with the article number and a dash, then a part that is not
            // asserted; sorting puts them in the expected order.
            Assert.Equal(new[] { "DL-100-", "PL-300-" }, files.Select(file => Path.GetFileName(file).Substring(0, 7)));
            Assert.All(files, file => Assert.EndsWith(".ldt", file));
            // Index 8 of each LDT file's lines holds the luminaire name.
            Assert.Equal(new[] { "Downlight DL-100", "Panel PL-300" }, files.Select(file => System.IO.File.ReadAllLines(file)[8]));

            string ies = Export("IES", true, DialogResult.OK);
            string[] lines = System.IO.File.ReadAllLines(Directory.GetFiles(ies, "DL-100-*.ies").Single());
            Assert.Contains("[LUMINAIRE] Downlight DL-100", lines);
            // The 150 × 50 mm surface turned: width and length of the IES surface swap.
            Assert.Equal(new[] { "0.05", "0.15" }, lines[Array.IndexOf(lines, "TILT=NONE") + 1].Split(' ').Skip(7).Take(2));
            // PL-300 gets its own IES file as well.
            Assert.Single(Directory.GetFiles(ies, "PL-300-*.ies"));

            // Cancel leaves the chosen folder uncreated.
            Assert.False(Directory.Exists(Export("LDT", false, DialogResult.Cancel)));
        }

        [Fact]
        public void PdfDataSheetShowsBothArticlesIsOpenedAndTakesTheNextFreeName()
        {
            _window.Select("DL-100", "DL-200");
            _window.Click("pbPdfCreator");
            // The window's own list is kept by reference, so after the second click the same
            // object must hold both paths.
            var pdfs = _window.Get<List<string>>("_pdfFiles");
            // pdftotext with - as its output prints the PDF's text to standard output, where both
            // article names are searched for.
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdfs[0] + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the output to its end before WaitForExit keeps a full pipe from blocking
            // both processes.
            string text = pdftotext.StandardOutput.ReadToEnd();
            pdftotext.WaitForExit();
            Assert.Contains("Downlight DL-100", text);
            Assert.Contains("Downlight DL-200", text);

            // <manufacturer>.pdf, then <manufacturer> (2).pdf, (3) ... in <temp>/<PDF folder>.
            _window.Click("pbPdfCreator");
            string folder = Path.Combine(Path.GetTempPath(), "ExampleLightingPdf");
            Assert.Equal(new[] { Path.Combine(folder, "ExampleLighting.pdf"), Path.Combine(folder, "ExampleLighting (2).pdf") }, pdfs);
            // Opening is checked through WaitFor rather than at once, since it need not be
            // finished when Click returns.
            Assert.True(CatalogueWindow.WaitFor(() => pdfs.All(pdf => Opened().Contains(pdf))));
        }

        [Fact]
        public void MoreThanTenSelectedRowsAskFirst()
        {
            // The grid's table is padded with copies of its own rows up to 11, one more than the
            // ten that pass without a question.
            var table = _window.Do(() => (DataTable)_window.Grid.DataSource);
            int articles = table.Rows.Count;
            _window.Do(() =>
            {
                for (int i = articles; i < 11; i++)
                {
                    // i modulo the article count cycles through the originals: with 3 articles,
                    // rows 3 to 10 copy rows 0, 1, 2, 0, 1, 2, 0, 1.
                    table.ImportRow(table.Rows[i % articles]);
                }
            });
            _window.HostRunning = true;
            try
            {
                // The list is null while no PDF has been made in this fixture, so its count is
                // read as 0 then.
                int pdfs = (_window.Get<List<string>>("_pdfFiles") ?? new List<string>()).Count;
                _window.Dialogs.Clear();
                _window.Do(() =>
                {
                    _window.Grid.ClearSelection();
                    // Exactly ten rows: the limit itself must not ask.
                    Enumerable.Range(0, 10).ToList().ForEach(i => _window.Grid.Rows[i].Selected = true);
                });
                _window.Click("pbUseArticleInDx");
                Assert.Empty(_window.Dialogs);
                int sent = Directory.GetFiles(_window.Inbox).Length;

                foreach (string button in new[] { "pbUseArticleInDx", "pbExportLdt", "pbPdfCreator" })
                {
                    // All 11 rows are selected again before each button.
                    _window.Do(() => _window.Grid.SelectAll());
                    _window.Answer = dialog => dialog.DialogResult = DialogResult.No;
                    _window.Click(button);
                }

                // One question each and, answered No, nothing more: nothing sent, no folder dialog, no PDF.
                Assert.Equal(new[] { "Add articles to the project", "Export photometry", "PDF data sheet" }, _window.Dialogs);
                Assert.Equal(sent, Directory.GetFiles(_window.Inbox).Length);
                Assert.Equal(pdfs, (_window.Get<List<string>>("_pdfFiles") ?? new List<string>()).Count);
            }
            finally
            {
                _window.HostRunning = false;
                _window.Do(() =>
                {
                    _window.Grid.ClearSelection();
                    // Removes the padded rows from the end so the shared grid again holds only the
                    // original articles.
                    while (table.Rows.Count > articles)
                    {
                        table.Rows.RemoveAt(articles);
                    }
                });
            }
        }

        [Fact]
        public void LogoAndClickAreaOpenTheirAddresses()
        {
            _window.Click("pbLogo");
            _window.Click("tabManuf");
            // The manufacturer picture is clicked at 100,100 through OnMouseUp, which is expected
            // to open the products page.
            _window.Raise(_window.Get<Control>("pbManufPic"), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            // Both addresses must appear in the record, in either order.
            Assert.True(CatalogueWindow.WaitFor(() => Opened().Contains("https://www.example.com/") && Opened().Contains("https://www.example.com/products/")));
        }
    }
}
