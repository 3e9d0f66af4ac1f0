/*
 * Checks the catalogue's start, its close and two rules of its search support, mostly on fresh
 * objects rather than a shared window. One test builds the missing search table on a new database
 * and reads a result grid back. Another runs a whole catalogue on its own STA thread against a
 * broken database, collecting every modal message until the catalogue ends. A third disposes a
 * window after making a PDF to observe the close. The last two fix how column lists are parsed and
 * how numeric and text search boxes fill from one search table and narrow each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NewDatabaseSupport;
using SearchTableWorks;
using SearchTableWorksEnums;
using StandardCatalogue;
using StandardCatalogue.Properties;
using Tests.CatalogueActions;
using Xunit;
using static Tests.SearchTableWorks.SearchTableDatabase;

namespace Tests.CatalogueJobs
{
    /// <summary>
    /// The catalogue's start on a database without search table and on one it cannot read,
    /// its close, and the rules of its search support.
    /// </summary>
    [Collection("Catalogue window")]
    public class CatalogueStartTests
    {
        /// <summary>
        /// Builds the pair that ColumnsToEnumList returns, with the part's enum integer as the key
        /// and the category's as the value, so expected lists compare by value.
        /// </summary>
        private static KeyValuePair<int, int> Pair(ProductParts part, SearchCategories category)
        {
            return new KeyValuePair<int, int>((int)part, (int)category);
        }

        [Fact]
        public void TheSearchTableIsBuiltWhenMissingAndGivesTheResultGrid()
        {
            string path = Create();
            // Precondition: a freshly created database has no SearchTable yet, so the later true
            // from CheckAndBuildSearchTable shows that a table was built rather than found.
            Assert.False(new SearchTableManager(path, string.Empty).DoesTableExist("SearchTable"));

            var supporter = new NewDbSupporter(path, string.Empty, CatalogueResource.SearchProfile);
            // The database from Create must pass the version check before the search table is
            // built from the shipped search profile.
            Assert.True(supporter.CheckDbVersion());
            Assert.True(supporter.CheckAndBuildSearchTable(false, false));
            Assert.True(supporter.IsLanguageInSearchTable(English));
            // The shipped profile holds the example's languages only, so others fall back to 0.
            Assert.False(supporter.IsLanguageInSearchTable(1036));

            // The shipped query fields parse to four Article pairs; the Article Id pair is
            // appended on top of them.
            var fields = NewDbSupporter.ColumnsToEnumList(CatalogueResource.constQueryFields, ",");
            fields.Add(Pair(ProductParts.Article, SearchCategories.Id));
            // Every article id in the database is passed, so the grid must hold exactly the three
            // example articles; names are sorted because row order is not asserted.
            DataTable grid = supporter.GetResultTable(English, ArticleIds(path).Values.ToList(), fields);
            // Grid columns are named part_category, so the article name pair reads back as the
            // Article_ArticleName column.
            Assert.Equal(new[] { "Downlight DL-100", "Downlight DL-200", "Panel PL-300" }, grid.Rows.Cast<DataRow>().Select(row => (string)row["Article_ArticleName"]).OrderBy(name => name));
        }

        [Fact]
        public void AnUnreadableDatabaseShowsTheLoadFailMessageAndEnds()
        {
            // A unique folder for each run keeps leftovers from earlier runs out of this one.
            string folder = Path.Combine(Path.GetTempPath(), "catalogue-unreadable-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Database"));
            // The database file exists but holds plain text, so the catalogue finds a database and
            // then fails to load it.
            System.IO.File.WriteAllText(Path.Combine(folder, "Database", "Catalogue.dxb"), "not a database");
            // The registry file lists one database in the Database subfolder and points both
            // update addresses at an unreachable local port, so no update check gets an answer.
            System.IO.File.WriteAllText(Path.Combine(folder, "{ED358CA7-05DB-485B-9264-270154B843B5}.xml"), "<Catalogue><CatalogueUpdateInfo>http://127.0.0.1:1/</CatalogueUpdateInfo><Databases>"
                + "<Database Label=\"default\" DatabasePath=\"Database\" DatabaseUpdateIndex=\"http://127.0.0.1:1/\" /></Databases></Catalogue>");
            // The catalogue started below is pointed at the folder through this variable, which
            // stays set for the rest of the process.
            Environment.SetEnvironmentVariable("CATALOGUE_REGISTRY", folder);

            // Mono's message box keeps its text in msgbox_text.
            var messages = new List<string>();
            // The catalogue runs its own message loop on a separate thread so the test thread can
            // wait for it with a timeout instead of blocking without end.
            var thread = new Thread(() =>
            {
                // A WinForms timer ticks on the thread that created it, and a modal box keeps
                // pumping that thread's messages, so the timer can read and close the box.
                var dialogs = new System.Windows.Forms.Timer { Interval = 100 };
                dialogs.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList().ForEach(form =>
                {
                    messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                    // Setting DialogResult closes the modal box as if OK were pressed, letting the
                    // catalogue go on to its end.
                    form.DialogResult = DialogResult.OK;
                });
                dialogs.Start();
                // Application.Run returns only when this window closes, which the test expects to
                // follow the load-fail message.
                Application.Run(new Catalogue(English, English));
                dialogs.Dispose();
            });
            // WinForms needs a single-threaded apartment for its windows and dialogs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Sixty seconds bound the wait; a catalogue that never closes fails here instead of
            // hanging the run.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The catalogue did not end.");
            // Exactly one message is allowed: any further dialog, such as an update error, makes
            // this fail.
            Assert.Equal(new[] { CatalogueResource.errorLoadFailMsg }, messages);
        }

        [Fact]
        public void ClosingDeletesTheTemporaryPdfsAndSavesTheSettings()
        {
            var saved = false;
            System.Configuration.SettingsSavingEventHandler onSaving = (sender, e) => saved = true;
            var window = new CatalogueWindow();
            // The event belongs to the process-wide Settings.Default, so the finally block must
            // unsubscribe to keep later tests from changing this flag.
            Settings.Default.SettingsSaving += onSaving;
            try
            {
                window.Select("DL-100");
                window.Click("pbPdfCreator");
                // Single requires that the window tracks exactly one PDF after this one click.
                string pdf = window.Get<List<string>>("_pdfFiles").Single();
                Assert.True(System.IO.File.Exists(pdf));

                // Disposing the window is the close under test: it is expected to delete every
                // tracked PDF and raise the settings save.
                window.Dispose();

                Assert.False(System.IO.File.Exists(pdf));
                Assert.True(saved);
            }
            finally
            {
                Settings.Default.SettingsSaving -= onSaving;
            }
        }

        [Fact]
        public void ColumnsToEnumListReadsPartAndCategoryOfEachColumn()
        {
            // The shipped field list yields four Article pairs, in the order they are written.
            Assert.Equal(
                new[] { Pair(ProductParts.Article, SearchCategories.ArticleName), Pair(ProductParts.Article, SearchCategories.ArticleNumber), Pair(ProductParts.Article, SearchCategories.MountingTypes), Pair(ProductParts.Article, SearchCategories.LDC) },
                NewDbSupporter.ColumnsToEnumList(CatalogueResource.constQueryFields, ","));
            // A part may itself contain underscores, spaces around a column are ignored, the given
            // separator is used, and the empty entry after the last separator yields no pair.
            Assert.Equal(
                new[] { Pair(ProductParts.DX_Article, SearchCategories.ArticleName), Pair(ProductParts.DATABASE, SearchCategories.DATABASE_LABEL) },
                NewDbSupporter.ColumnsToEnumList(" DX_Article_ArticleName ;DATABASE_DATABASE_LABEL;", ";"));
            // A category name missing from the enum fails the whole parse with FormatException
            // instead of being skipped.
            Assert.Throws<FormatException>(() => NewDbSupporter.ColumnsToEnumList("Article_NoSuchCategory", ","));
        }

        [Fact]
        public void NumericBoxesCompareNumbersAndTextBoxesText()
        {
            // A hand-made search table: rows 1 to 3 hold the flux only as a number, row 4 only as
            // text, so both columns must be read.
            var table = new DataTable();
            table.Columns.Add("ArticleNodeId", typeof(int));
            table.Columns.Add("ProductPart", typeof(string));
            table.Columns.Add("Category", typeof(string));
            table.Columns.Add("Value", typeof(string));
            table.Columns.Add("NumericValue", typeof(double));
            table.Columns.Add("Id", typeof(int));
            table.Rows.Add(1, "Article", "TotalFluxFromLamps", null, 900.0, null);
            table.Rows.Add(2, "Article", "TotalFluxFromLamps", null, 1000.0, null);
            table.Rows.Add(3, "Article", "TotalFluxFromLamps", null, 2000.0, null);
            table.Rows.Add(4, "Article", "TotalFluxFromLamps", "850", null, null);

            var numeric = new SearchBox { ProductPart = ProductParts.Article, Category = SearchCategories.TotalFluxFromLamps, CategoryType = CategoryType.Numeric };
            // The General text box lists all four rows' values although they are stored under
            // Article, so General matches rows of any part.
            var text = new SearchBox { ProductPart = ProductParts.General, Category = SearchCategories.TotalFluxFromLamps, CategoryType = CategoryType.Print };
            var container = new SearchContainer { SearchTable = table };
            container.Controls.Add(numeric);
            container.Controls.Add(text);
            List<int> remaining = null;
            // Records the ids that remain after each change of choice.
            container.SelectionChanged += (sender, args) => remaining = args.RemainingIds;
            container.FillSearchBoxes(true);

            // Numeric items sort as numbers and include row 4's text 850 read as 850.0; text items
            // sort as strings, so "1000" and "2000" come before "850".
            Assert.Equal(new object[] { string.Empty, 850.0, 900.0, 1000.0, 2000.0 }, numeric.Items.Cast<object>());
            Assert.Equal(new object[] { string.Empty, "1000", "2000", "850", "900" }, text.Items.Cast<object>());

            numeric.SelectedItem = 1000.0;
            // Choosing 1000.0 leaves only row 2, and the text box is then narrowed to that row's
            // value alone.
            Assert.Equal(new[] { 2 }, remaining);
            Assert.Equal(new object[] { string.Empty, "1000" }, text.Items.Cast<object>());

            // Index 0 is the empty entry, which clears the choice and brings back all four ids.
            numeric.SelectedIndex = 0;
            Assert.Equal(new[] { 1, 2, 3, 4 }, remaining);
        }
    }
}
