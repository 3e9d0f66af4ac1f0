/*
 * Checks SearchTableManager's search table build and its queries on a fresh database that
 * SearchTableDatabase.Create makes for each test instance. Most tests build the table with Build
 * for the four category pairs in Infos. They then read it back either through the manager or as
 * raw SearchTable rows, filtered in memory by Rows. Cancellation is tested in two ways: from a
 * progress handler, which needs InlineContext so the handler runs before the worker goes on, and
 * from a token cancelled before the manager exists. Culture is switched and restored in
 * try/finally so the thread's number format cannot reach later assertions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using SearchTableWorks;
using SearchTableWorksEnums;
using Xunit;
using static Tests.SearchTableWorks.SearchTableDatabase;

namespace Tests.SearchTableWorks
{
    /// <summary>
    /// The rules the search table jobs rest on: several values of one column joined by the
    /// delimiter, numbers kept apart from texts, and a build that can be cancelled.
    /// </summary>
    [Collection("SearchTableWorks")]
    public class SearchTableRulesTests
    {
        /// <summary>
        /// Three article categories, each of a different value kind (a text name, an image id and a
        /// numeric mounting height), plus one accessory category. A build therefore fills each of
        /// the Value, Id and NumericValue columns.
        /// </summary>
        private static readonly List<KeyValuePair<ProductParts, SearchCategories>> Infos = new List<KeyValuePair<ProductParts, SearchCategories>>
        {
            Info(ProductParts.Article, SearchCategories.ArticleName),
            Info(ProductParts.Article, SearchCategories.ArticleImage),
            Info(ProductParts.Article, SearchCategories.MountingHeight),
            Info(ProductParts.Accessory, SearchCategories.ArticleName)
        };

        private readonly string _path;
        private readonly Dictionary<string, int> _ids;

        public SearchTableRulesTests()
        {
            _path = Create();
            _ids = ArticleIds(_path);
        }

        private DataRow[] Rows(string where)
        {
            // Loads the whole SearchTable on each call and filters it with a DataTable.Select
            // expression. "1 = 1" keeps every row.
            return Query(_path, "SELECT * FROM SearchTable").Select(where);
        }

        [Fact]
        public void SeveralValuesOfAColumnAreJoinedByItsDelimiter()
        {
            // Two accessories give DL-100 two values for the same accessory name column.
            AddAccessory(_path, _ids["DL-100"], "Lens", "Lens", "ACC-1");
            AddAccessory(_path, _ids["DL-100"], "Grid", "Grid", "ACC-2");
            var infoList = new List<KeyValuePair<ProductParts, SearchCategories>> { Info(ProductParts.Accessory, SearchCategories.ArticleName) };

            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                Assert.Equal(NonQueryResult.OK, Build(manager, Infos));

                Assert.Equal(QueryResult.ok, manager.GetArticleInfoTable(English, out var single, new List<int> { _ids["DL-100"] }, false, infoList));
                // With no multiple-value criterion only one of the two names is returned, and
                // which one is not fixed, so either passes.
                Assert.Contains(single.Rows[0]["Accessory_ArticleName"], new[] { "Lens", "Grid" });

                // Registering the pair with a delimiter makes the next query join every value of
                // that column.
                manager.MultipleValueCriteria.Add(new MultiValueInformation(ProductParts.Accessory, SearchCategories.ArticleName, " | "));
                Assert.Equal(QueryResult.ok, manager.GetArticleInfoTable(English, out var joined, new List<int> { _ids["DL-100"] }, false, infoList));
                // The joined text is split on the delimiter and sorted, because the join order is
                // not fixed.
                Assert.Equal(new[] { "Grid", "Lens" }, ((string)joined.Rows[0]["Accessory_ArticleName"]).Split(new[] { " | " }, StringSplitOptions.None).OrderBy(name => name));
                Assert.Equal(1, manager.MultipleValueCriteria[0].PrintedItems);
            }
        }

        [Fact]
        public void NumbersTextsAndIdsGoToTheirOwnColumns()
        {
            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                Assert.Equal(NonQueryResult.OK, Build(manager, Infos));

                // Each category of PL-300 in language 0 must give exactly one row, or Single
                // throws.
                var name = Rows("LanguageId = 0 AND Category = 'ArticleName' AND ArticleNodeId = " + _ids["PL-300"]).Single();
                Assert.Equal("Panel PL-300", name["Value"]);
                // A text value fills only Value; NumericValue and Id stay DBNull.
                Assert.True(name.IsNull("NumericValue") && name.IsNull("Id"));

                var height = Rows("LanguageId = 0 AND Category = 'MountingHeight' AND ArticleNodeId = " + _ids["PL-300"]).Single();
                Assert.Equal(2.8, (double)height["NumericValue"], 6);
                Assert.True(height.IsNull("Value") && height.IsNull("Id"));

                var picture = Rows("LanguageId = 0 AND Category = 'ArticleImage' AND ArticleNodeId = " + _ids["PL-300"]).Single();
                Assert.True((int)picture["Id"] > 0);
                Assert.True(picture.IsNull("Value") && picture.IsNull("NumericValue"));

                // A search entry compares by the column its value's type belongs to.
                Assert.Equal(QueryResult.ok, manager.GetArticleNodeIdList(0, new SearchTableEntry(-1, 0, ProductParts.Article, SearchCategories.MountingHeight, 2.8, -1), out var byNumber));
                // A numeric entry of 2.8 is compared through NumericValue and matches three
                // articles.
                Assert.Equal(3, byNumber.Count);
                var culture = CultureInfo.CurrentCulture;
                // Under de-DE a double formats as "2,8". The same three ids must still come back.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    // Where the decimal separator is a comma, the number is compared the same.
                    Assert.Equal(QueryResult.ok, manager.GetArticleNodeIdList(0, new SearchTableEntry(-1, 0, ProductParts.Article, SearchCategories.MountingHeight, 2.8, -1), out var byNumberInGerman));
                    Assert.Equal(byNumber, byNumberInGerman);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                Assert.Equal(QueryResult.ok, manager.GetArticleNodeIdList(0, new SearchTableEntry(-1, 0, ProductParts.Article, SearchCategories.ArticleImage, (int)picture["Id"], -1), out var byId));
                // An int entry is compared through the Id column, and the image id is unique to
                // PL-300.
                Assert.Equal(new[] { _ids["PL-300"] }, byId);
                Assert.Equal(QueryResult.ok, manager.GetArticleNodeIdList(0, new SearchTableEntry(-1, 0, ProductParts.Article, SearchCategories.ArticleName, "2.8", -1), out var byText));
                // The string "2.8" is compared only with text values, so no name matches even
                // though heights of 2.8 exist.
                Assert.Empty(byText);
            }
        }

        [Theory]
        [InlineData(SearchTableType.Article)]
        [InlineData(SearchTableType.Both)]
        public void CancellingStopsTheBuildAfterTheArticleInProgress(SearchTableType type)
        {
            using (var manager = new SearchTableManager(_path, string.Empty, type))
            {
                // Cancels on the very first progress report.
                manager.OnProgressChanged += (sender, e) => manager.CancelSearchTableCreation();
                // With InlineContext the report runs on the worker's thread, so the cancel takes
                // effect before the next article starts.
                var finished = Finish(manager, m => m.BuildSearchTableInDb(Languages, Infos, true, false), new InlineContext());
                Assert.True(finished.Cancelled);
            }

            // Runs after the manager is disposed. Exactly one article id must remain in the table,
            // the one in progress when the cancel came.
            Assert.Single(Rows("1 = 1").Select(row => row["ArticleNodeId"]).Distinct());
        }

        [Fact]
        public void ASearchDataTableGivesTheEntriesOfTheArticlesAsked()
        {
            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                Assert.Equal(NonQueryResult.OK, Build(manager, Infos));
            }
            // Only language 0 rows are handed to SearchDataTable, and its first argument is that
            // same language.
            var table = new SearchDataTable(0, Query(_path, "SELECT * FROM SearchTable WHERE LanguageId = 0"));

            Assert.Equal(QueryResult.Success, table.GetSearchTableEntries(new List<int> { _ids["PL-300"] }, out DataTable rows));
            Assert.Contains("Panel PL-300", rows.Rows.Cast<DataRow>().Select(row => row["Value"]));
            // Every returned row belongs to PL-300, the only article asked.
            Assert.All(rows.Rows.Cast<DataRow>(), row => Assert.Equal(_ids["PL-300"], row["ArticleNodeId"]));
            // No article asked, no entry.
            Assert.Equal(QueryResult.Success, table.GetSearchTableEntries(new List<int>(), out rows));
            Assert.Empty(rows.Rows);
            // The list overload also gives Success with no entries for an empty id list.
            Assert.Equal(QueryResult.Success, table.GetSearchTableEntries(new List<int>(), out List<SearchTableEntry> entries));
            Assert.Empty(entries);
        }

        [Fact]
        public void ACancelledTokenWritesNoArticle()
        {
            using (var cancellation = new CancellationTokenSource())
            {
                // The token is already cancelled when the manager receives it.
                cancellation.Cancel();
                using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article, cancellation.Token))
                {
                    var finished = Finish(manager, m => m.BuildSearchTableInDb(Languages, Infos, true, false));
                    // The build reports NotExecuted instead of starting.
                    Assert.Equal(NonQueryResult.NotExecuted, (NonQueryResult)finished.Result);
                }
            }

            // Not even the first article is written.
            Assert.Empty(Rows("1 = 1"));
        }

        /// <summary>
        /// Runs what the worker posts at once on its own thread, so a progress handler acts before
        /// the worker goes on.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // Calls the callback at once on the posting thread instead of queuing it, so the
                // worker waits until the handler returns.
                d(state);
            }
        }
    }
}
