/*
 * Tests drive one shared catalogue window, built once for the whole class as an xUnit class
 * fixture, through its Do, Get, Click and Select helpers, and check the window's labels, grid,
 * search boxes, detail controls and tab pages. xUnit makes a new instance of this class for each
 * test, so the constructor's clear puts every test back at the unfiltered search. SetDescription
 * rewrites article descriptions in the window's database file, so those edits stay in place for
 * any test that runs later in the class.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dial.Data.OleDatabases;
using NewDatabaseSupport;
using StandardCatalogue;
using Tests.CatalogueActions;
using Xunit;
using static Tests.SearchTableWorks.SearchTableDatabase;

namespace Tests.CatalogueJobs
{
    /// <summary>
    /// The catalogue window's start, search, details and tabs on the example articles
    /// DL-100, DL-200 (2000 lm) and PL-300 (3500 lm).
    /// </summary>
    [Collection("Catalogue window")]
    public class CatalogueWindowTests : IClassFixture<CatalogueWindow>
    {
        private readonly CatalogueWindow _window;

        public CatalogueWindowTests(CatalogueWindow window)
        {
            _window = window;
            // A previous test may have left boxes selected on the shared window; clearing first
            // makes each test start from "Found 3 of 3".
            _window.Click("pbClearSearch");
        }

        /// <summary>
        /// Text of the result counter, shaped as "Found n of total".
        /// </summary>
        private string Found
        {
            get { return _window.Do(() => _window.Get<Label>("lblFound").Text); }
        }

        /// <summary>
        /// Current entries of a search box, copied to an array so they can be compared after the
        /// call returns; each box's first entry is the empty string.
        /// </summary>
        private object[] Items(string box)
        {
            return _window.Do(() => _window.Get<SearchBox>(box).Items.Cast<object>().ToArray());
        }

        /// <summary>
        /// Replaces every description whose content equals the plain text with the given content
        /// (RTF or HTML), so the detail view has to render that format.
        /// </summary>
        private void SetDescription(string plain, string content)
        {
            // The parameters are listed in the same order as their placeholders appear in the
            // statement below: Content first, then Plain.
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("Content", OleDbType.VarChar, content),
                new OleDatabaseCommandParameter("Plain", OleDbType.VarChar, plain)
            };
            Query(Path.Combine(_window.Folder, "Database", "Catalogue.dxb"), dba => dba.ExecuteDBNonQuery("UPDATE LanguageDependentInfo SET Content = [Content:] WHERE Content = [Plain:]", parameters));
        }

        [Fact]
        public void StartShowsTheBrandedWindowOnTheSearchTabWithTheSearchTableBuilt()
        {
            Assert.Equal(CatalogueResource.WindowTitle, _window.Do(() => _window.Catalogue.Text));
            Assert.Equal(Tabs.Search, _window.Get<Tabs>("_currentTab"));
            // All three example articles are listed before any box is chosen.
            Assert.Equal("Found 3 of 3", Found);
            Assert.Equal(
                new[] { CatalogueResource.ResultArticleNameColumnText, CatalogueResource.ResultArticleNoColumnText, CatalogueResource.ResultMountingColumnText },
                _window.Do(() => _window.Grid.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).Select(column => column.HeaderText).ToArray()));
            // One distinct article id per example article proves the search table was built for
            // all three.
            Assert.Equal(3, Query(Path.Combine(_window.Folder, "Database", "Catalogue.dxb"), "SELECT DISTINCT ArticleNodeId FROM SearchTable").Rows.Count);
            Assert.Equal(new object[] { string.Empty, "Recessed" }, Items("searchBox3"));
        }

        [Fact]
        public void ChoosingAValueNarrowsTheGridAndTheOtherBoxes()
        {
            // 2000 lm matches DL-100 and DL-200, not PL-300 (3500 lm).
            _window.Do(() => _window.Get<SearchBox>("searchBox4").SelectedItem = 2000.0);

            Assert.Equal("Found 2 of 3", Found);
            Assert.Equal(2, _window.Do(() => _window.Grid.Rows.Count));
            Assert.Equal(new object[] { string.Empty, "Downlight DL-100", "Downlight DL-200" }, Items("searchBox1"));
            // The box that made the choice keeps all its values, so the user can change it; only
            // the other boxes shrink.
            Assert.Equal(new object[] { string.Empty, 2000.0, 3500.0 }, Items("searchBox4"));
            // Each change of the selection asks for the same fields, the article id once.
            var fields = _window.Do(() => _window.Get<List<KeyValuePair<int, int>>>("_resultFields").ToList());
            // A duplicate pair would mean a field was added again on a later change of the
            // selection.
            Assert.Equal(fields.Distinct(), fields);
        }

        [Fact]
        public void ClearingResetsTheBoxesAndTheGrid()
        {
            _window.Do(() => _window.Get<SearchBox>("searchBox4").SelectedItem = 2000.0);
            _window.Do(() => _window.Get<SearchBox>("searchBox1").SelectedItem = "Downlight DL-200");
            // 2000 lm and the name DL-200 together leave a single article.
            Assert.Equal("Found 1 of 3", Found);

            _window.Click("pbClearSearch");

            Assert.Equal("Found 3 of 3", Found);
            Assert.All(new[] { "searchBox1", "searchBox2", "searchBox3", "searchBox4", "searchBox5" }, box => Assert.False(_window.Do(() => _window.Get<SearchBox>(box).IsSelected)));
            // The empty entry plus the three article names.
            Assert.Equal(4, Items("searchBox1").Length);
        }

        [Fact]
        public void SelectingARowShowsPictureLightDistributionAndDescription()
        {
            SetDescription("Recessed LED downlight, IES photometry.", @"{\rtf1\ansi Recessed LED downlight, {\b IES} photometry.\par}");
            SetDescription("Surface-mounted LED panel.", "<!DOCTYPE html><html><body><p>Surface-mounted <b>LED panel</b>.</p></body></html>");

            // DL-100's description is not touched by the two edits above, so it still shows as
            // plain text.
            _window.Select("DL-100");
            Assert.Equal("Recessed LED downlight with a wide beam.", _window.Do(() => _window.Get<RichTextBox>("rtbDetail").Text));
            Assert.NotNull(_window.Do(() => _window.Get<PictureBox>("pbPicture").Image));
            Assert.NotNull(_window.Do(() => _window.Get<PictureBox>("pbLDC").Image));

            _window.Select("DL-200");
            // The RTF content is rendered, so only its text remains and the bold markup is gone.
            Assert.Equal("Recessed LED downlight, IES photometry.", _window.Do(() => _window.Get<RichTextBox>("rtbDetail").Text.Trim()));

            _window.Select("PL-300");
            var html = _window.Get<ModelText.ModelEditControl.ScrollableControl>("htmlDetailText");
            Assert.Equal("Surface-mounted LED panel.", _window.Do(() => html.editControl.Text.Trim()));
            // HTML goes to the separate HTML control, and the RTF box is hidden.
            Assert.False(_window.Do(() => _window.Get<RichTextBox>("rtbDetail").Visible));
        }

        [Fact]
        public void TheFourTabsShowTheirPages()
        {
            _window.Click("tabDetail");
            // The detail tab hides the search container but keeps panSearch visible.
            Assert.True(_window.Do(() => !_window.Get<Control>("m_SearchContainer").Visible && _window.Get<Control>("panSearch").Visible));
            _window.Click("tabUpdate");
            Assert.True(_window.Do(() => _window.Get<Control>("panUpdate").Visible && !_window.Get<Control>("panSearch").Visible));
            _window.Click("tabManuf");
            Assert.True(_window.Do(() => _window.Get<Control>("panManuf").Visible && !_window.Get<Control>("panUpdate").Visible));
            _window.Click("tabSearch");
            Assert.True(_window.Do(() => _window.Get<Control>("m_SearchContainer").Visible && !_window.Get<Control>("panManuf").Visible));
            Assert.Equal(Tabs.Search, _window.Get<Tabs>("_currentTab"));
        }
    }
}
