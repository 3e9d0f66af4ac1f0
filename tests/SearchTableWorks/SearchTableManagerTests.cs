/*
 * Exercises SearchTableManager on a fresh catalogue database made by SearchTableDatabase.Create in
 * each test's constructor. The constructor records the article node ids by number and adds an
 * accessory under DL-100. Most tests build the article table with the ArticleInfos criteria, then
 * check the results two ways: plain SELECTs on the database file, and the manager's own query and
 * cache methods. A manager is always disposed before its results are inspected from outside. The
 * tests cover lamp-only and combined builds, incremental updates, the per-language zip caches,
 * profile files and the error paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SearchTableWorks;
using SearchTableWorksEnums;
using Xunit;
using static Tests.SearchTableWorks.SearchTableDatabase;

namespace Tests.SearchTableWorks
{
    /// <summary>
    /// The search table jobs on a catalogue database made by the 005 example, DL-100 with one
    /// accessory.
    /// </summary>
    [Collection("SearchTableWorks")]
    public class SearchTableManagerTests
    {
        /// <summary>
        /// Criteria for the article table: six categories on the article itself and three on its
        /// accessories. Every build and update uses the same list, so each article gets rows only
        /// for these categories.
        /// </summary>
        private static readonly List<KeyValuePair<ProductParts, SearchCategories>> ArticleInfos = new List<KeyValuePair<ProductParts, SearchCategories>>
        {
            Info(ProductParts.Article, SearchCategories.ArticleName),
            Info(ProductParts.Article, SearchCategories.ArticleNumber),
            Info(ProductParts.Article, SearchCategories.ArticleDescription),
            Info(ProductParts.Article, SearchCategories.ArticleImage),
            Info(ProductParts.Article, SearchCategories.MountingHeight),
            Info(ProductParts.Article, SearchCategories.LDC),
            Info(ProductParts.Accessory, SearchCategories.ArticleName),
            Info(ProductParts.Accessory, SearchCategories.ArticleNumber),
            Info(ProductParts.Accessory, SearchCategories.CombiId)
        };

        /// <summary>
        /// Criteria for the lamp table; Flux and Power end up as numbers, Name as text.
        /// </summary>
        private static readonly List<KeyValuePair<ProductParts, SearchCategories>> LampInfos = new List<KeyValuePair<ProductParts, SearchCategories>>
        {
            Info(ProductParts.Lamp, SearchCategories.Name),
            Info(ProductParts.Lamp, SearchCategories.Flux),
            Info(ProductParts.Lamp, SearchCategories.Power)
        };

        private readonly string _path;
        /// <summary>
        /// Maps article number (DL-100, DL-200, PL-300) to its node id in this test's database.
        /// </summary>
        private readonly Dictionary<string, int> _ids;
        private readonly int _accessoryId;

        public SearchTableManagerTests()
        {
            _path = Create();
            _ids = ArticleIds(_path);
            // The accessory's id is what accessory rows carry as ParentId once the table is built.
            _accessoryId = AddAccessory(_path, _ids["DL-100"], "Lens", "Lens", "ACC-1");
        }

        private DataRow[] Rows(string table, string where)
        {
            // The whole table is read and then filtered in memory with DataTable.Select, so the
            // where argument uses DataTable expression syntax, not SQL.
            return Query(_path, "SELECT * FROM " + table).Select(where);
        }

        private string Value(string where)
        {
            // Single() requires exactly one matching row, so a duplicated or missing row fails the
            // test.
            return (string)Rows("SearchTable", where).Single()["Value"];
        }

        private void BuildArticles()
        {
            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                Assert.Equal(NonQueryResult.OK, Build(manager, ArticleInfos));
            }
        }

        [Fact]
        public void BuildsTheArticleTableItsStatusAndItsCache()
        {
            BuildArticles();

            var dl100 = _ids["DL-100"];
            // English text is stored under 2057 and German under 1031; the names differ per
            // language in the source data.
            Assert.Equal("Downlight DL-100", Value("ArticleNodeId = " + dl100 + " AND LanguageId = 2057 AND Category = 'ArticleName' AND ProductPart = 'Article'"));
            Assert.Equal("Einbaudownlight DL-100", Value("ArticleNodeId = " + dl100 + " AND LanguageId = 1031 AND Category = 'ArticleName' AND ProductPart = 'Article'"));
            // Accessory rows are filed under the owning article's node id and point back to the
            // accessory through ParentId.
            Assert.Equal("Lens", Value("ArticleNodeId = " + dl100 + " AND LanguageId = 2057 AND Category = 'ArticleName' AND ProductPart = 'Accessory' AND ParentId = " + _accessoryId));
            // Article numbers of accessories are stored under language 0, not per language.
            Assert.Equal("ACC-1", Value("ArticleNodeId = " + dl100 + " AND LanguageId = 0 AND Category = 'ArticleNumber' AND ProductPart = 'Accessory'"));
            // Three articles exist, so the language-0 article name appears once per article.
            Assert.Equal(3, Rows("SearchTable", "LanguageId = 0 AND Category = 'ArticleName' AND ProductPart = 'Article'").Length);

            // _DatabaseStatus holds Property/Value pairs; building writes the database type and a
            // time stamp in ticks.
            var status = Query(_path, "SELECT Property, [Value] FROM _DatabaseStatus").Rows.Cast<DataRow>().ToDictionary(row => (string)row["Property"], row => row["Value"].ToString());
            Assert.Equal("Catalogue", status["DBType"]);
            // The time stamp must be less than an hour old, which shows that this build wrote it.
            Assert.True(long.Parse(status["DBTimeStamp"]) > DateTime.UtcNow.AddHours(-1).Ticks);

            foreach (var lcid in Languages)
            {
                // Building writes one zip cache per selected language next to the database file,
                // named by its language id.
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(_path), "SearchTable(" + lcid + ").zip")), "SearchTable(" + lcid + ").zip");
            }
        }

        [Fact]
        public void BuildsTheLampTable()
        {
            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Lamp))
            {
                Assert.Equal(NonQueryResult.OK, Build(manager, LampInfos));
                // A lamp-only build leaves the article SearchTable uncreated.
                Assert.False(manager.DoesTableExist("SearchTable"));
                // Queried as the article table is, a row a lamp, without the article column.
                DataTable info;
                // Columns are named part_category, so the lamp name is in Lamp_Name; there is one
                // row per lamp.
                Assert.Equal(QueryResult.ok, manager.GetArticleInfoTable(English, out info, null, false, LampInfos));
                Assert.Equal(new[] { "LED 20W", "LED 35W" }, info.Rows.Cast<DataRow>().Select(row => (string)row["Lamp_Name"]).OrderBy(name => name));
            }

            var names = Rows("LampSearchTable", "LanguageId = 2057 AND Category = 'Name'");
            Assert.Equal(new[] { "LED 20W", "LED 35W" }, names.Select(row => (string)row["Value"]).OrderBy(name => name));
            // In the lamp table, ArticleNodeId holds the lamp's node id, used below to find its
            // numeric rows.
            var led35 = (int)names.Single(row => (string)row["Value"] == "LED 35W")["ArticleNodeId"];
            // Numeric categories are stored once under language 0 in NumericValue as a double:
            // 3500 lm and 35 W for this lamp.
            Assert.Equal(3500.0, (double)Rows("LampSearchTable", "ArticleNodeId = " + led35 + " AND LanguageId = 0 AND Category = 'Flux'").Single()["NumericValue"]);
            Assert.Equal(35.0, (double)Rows("LampSearchTable", "ArticleNodeId = " + led35 + " AND LanguageId = 0 AND Category = 'Power'").Single()["NumericValue"]);
            // The lamp table's cache is written for language 0 as well.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(_path), "LampSearchTable(0).zip")));
        }

        [Fact]
        public void BuildsBothTablesInTwoPassesAndFinishesOnce()
        {
            // Counts OnFinished calls; a Both build runs an article pass and a lamp pass but must
            // raise the event only once.
            var finished = 0;
            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Both))
            {
                manager.OnFinished += (sender, e) => finished++;
                // One criteria list holds both parts; each pass uses the entries for its table, as
                // the row counts below show.
                Assert.Equal(NonQueryResult.OK, Build(manager, ArticleInfos.Concat(LampInfos).ToList()));
            }

            Assert.Equal(1, finished);
            Assert.Equal(3, Rows("SearchTable", "LanguageId = 0 AND Category = 'ArticleName' AND ProductPart = 'Article'").Length);
            Assert.Equal(2, Rows("LampSearchTable", "LanguageId = 0 AND Category = 'Name' AND ProductPart = 'Lamp'").Length);
        }

        [Fact]
        public void UpdateRemovesDeletedAndRewritesChangedArticles()
        {
            BuildArticles();
            var dl100 = _ids["DL-100"];
            // DL-200's row count before the update, to prove the update leaves untouched articles
            // alone.
            var dl200Rows = Rows("SearchTable", "ArticleNodeId = " + _ids["DL-200"]).Length;
            // The English name changes in the source texts only, so the search table is stale
            // until the update runs.
            Query(_path, dba => dba.ExecuteDBNonQuery("UPDATE LanguageDependentInfo SET Content = 'Downlight DL-100 Mk2' WHERE Content = 'Downlight DL-100' AND LanguageID = 2057"));

            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                // PL-300 is passed in the list whose rows are removed and DL-100 in the list that
                // is rewritten; the last list is empty.
                var result = Finish(manager, m => m.UpdateSearchTableInDB(Languages, ArticleInfos, new List<int> { _ids["PL-300"] }, new List<int> { dl100 }, new List<int>()));
                Assert.Equal(NonQueryResult.OK, (NonQueryResult)result.Result);
            }

            Assert.Empty(Rows("SearchTable", "ArticleNodeId = " + _ids["PL-300"]));
            Assert.Equal("Downlight DL-100 Mk2", Value("ArticleNodeId = " + dl100 + " AND LanguageId = 2057 AND Category = 'ArticleName' AND ProductPart = 'Article'"));
            // Rewriting DL-100 also rewrites its accessory rows, so the Lens name is still there.
            Assert.Equal("Lens", Value("ArticleNodeId = " + dl100 + " AND LanguageId = 2057 AND Category = 'ArticleName' AND ProductPart = 'Accessory'"));
            Assert.Equal(dl200Rows, Rows("SearchTable", "ArticleNodeId = " + _ids["DL-200"]).Length);
        }

        [Fact]
        public void QueriesTheTableAndReadsItsCacheBack()
        {
            BuildArticles();
            var rowsInDb = Rows("SearchTable", "LanguageId = 2057").Length;

            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                // Reading the whole English table reports IdFound and returns every 2057 row in
                // the database.
                Assert.Equal(QueryResult.IdFound, manager.GetSearchTableFromDb(English, out var table));
                Assert.Equal(rowsInDb, table.Rows.Count);

                // An entry with -1 ids and an exact English name value finds only DL-200's node
                // id.
                Assert.Equal(QueryResult.ok, manager.GetArticleNodeIdList(English, new SearchTableEntry(-1, English, ProductParts.Article, SearchCategories.ArticleName, "Downlight DL-200", -1), out var ids));
                Assert.Equal(new[] { _ids["DL-200"] }, ids);
                // Without an entry, every article node id is returned.
                Assert.Equal(QueryResult.ok, manager.GetArticleNodeIdList(English, out ids));
                Assert.Equal(_ids.Values.OrderBy(id => id), ids.OrderBy(id => id));

                var infoList = new List<KeyValuePair<ProductParts, SearchCategories>> { Info(ProductParts.Article, SearchCategories.ArticleNumber), Info(ProductParts.Article, SearchCategories.ArticleName) };
                // German columns sorted by the given ORDER BY text: numbers in descending order
                // give PL-300, DL-200, DL-100.
                Assert.Equal(QueryResult.ok, manager.GetArticleInfoTable(German, out var info, null, false, infoList, "Article_ArticleNumber DESC"));
                Assert.Equal(new[] { "PL-300", "DL-200", "DL-100" }, info.Rows.Cast<DataRow>().Select(row => (string)row["Article_ArticleNumber"]));
                Assert.Equal("Einbaudownlight DL-100", info.Rows[2]["Article_ArticleName"]);
                // ArticleNodeId comes back as a string in this table, hence the ToString
                // comparison.
                Assert.Equal(_ids["DL-100"].ToString(), info.Rows[2]["ArticleNodeId"]);
                Assert.True((int)Rows("SearchTable", "LanguageId = 1031 AND Category = 'LDC' AND ArticleNodeId = " + _ids["DL-100"]).Single()["Id"] > 0);
                // The LDC column holds the Id of the LDC search row (a positive number), not the
                // file itself.
                Assert.Equal(Rows("SearchTable", "LanguageId = 1031 AND Category = 'LDC' AND ArticleNodeId = " + _ids["DL-100"]).Single()["Id"].ToString(), info.Rows[2]["Article_LDC"]);
            }

            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                // A new manager reads English back from the zip cache, with the same row count and
                // an int-typed ArticleNodeId.
                Assert.True(manager.ReadLanguageDependendXmlTable(English));
                Assert.Equal(rowsInDb, manager.SearchTable.Rows.Count);
                Assert.Equal(typeof(int), manager.SearchTable.Columns["ArticleNodeId"].DataType);
                // No loose XML is left next to the database after the cache is read.
                Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(_path), "*.xml"));
            }
        }

        [Fact]
        public void BuildingAnewOverwritesTheCache()
        {
            BuildArticles();
            // The source changes between two full builds; the second build must replace the cache
            // written by the first.
            Query(_path, dba => dba.ExecuteDBNonQuery("UPDATE LanguageDependentInfo SET Content = 'Downlight DL-200 Mk2' WHERE Content = 'Downlight DL-200'"));
            BuildArticles();

            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                Assert.True(manager.ReadLanguageDependendXmlTable(English));
                Assert.Contains("Downlight DL-200 Mk2", manager.SearchTable.Rows.Cast<DataRow>().Select(row => row["Value"] as string));
            }
        }

        [Fact]
        public void TellsTheLanguagesOfTheTable()
        {
            BuildArticles();

            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                // French (1036) was never built, so it is absent.
                Assert.True(manager.IsLangIdInSearchTable(German));
                Assert.False(manager.IsLangIdInSearchTable(1036));
                Assert.True(manager.IsLangIdInDatabase(English));
                // The languages that hold names.
                Assert.Equal(new[] { 0, German, English }, manager.GetUsedLanguageList().OrderBy(lcid => lcid));
            }
        }

        [Fact]
        public void SavesAndLoadsAProfile()
        {
            // A profile carries the table type, the languages and the criteria.
            var profile = new SearchTableProfile { SearchTableType = SearchTableType.Lamp, Languages = new List<int> { 0, English }, Criteria = LampInfos };
            var file = Path.Combine(Path.GetDirectoryName(_path), "Search.profile");
            profile.SaveToFile(file, false);
            // Saving again with false refuses to overwrite the existing file and throws
            // IOException.
            Assert.Throws<IOException>(() => profile.SaveToFile(file, false));

            // Loading from the file and loading from its raw bytes must give the same profile.
            foreach (var loaded in new[] { SearchTableProfile.CreateFromFile(file), SearchTableProfile.CreateFromBinary(File.ReadAllBytes(file)) })
            {
                Assert.Equal(SearchTableType.Lamp, loaded.SearchTableType);
                Assert.Equal(new[] { 0, English }, loaded.Languages);
                Assert.Equal(LampInfos, loaded.Criteria);
            }
        }

        [Fact]
        public void ReportsAMissingDefaultLanguage()
        {
            using (var manager = new SearchTableManager(_path, string.Empty, SearchTableType.Article))
            {
                // Only English is selected, without language 0, so the build is not executed and
                // one error is recorded.
                var result = Finish(manager, m => m.BuildSearchTableInDb(new List<int> { English }, ArticleInfos, true, false));
                Assert.Equal(NonQueryResult.NotExecuted, (NonQueryResult)result.Result);
                var error = manager.Errors.Single();
                Assert.Equal("Default Language NOT selected!", error.Text);
                // The error is not tied to a real language; it carries -1000 as its LangId.
                Assert.Equal(-1000, error.LangId);
            }

            // "1 = 1" matches every row, so the table must be empty.
            Assert.Empty(Rows("SearchTable", "1 = 1"));
        }

        [Fact]
        public void ReportsAnUnknownDatabase()
        {
            var path = Path.Combine(Path.GetDirectoryName(_path), "Missing.dxb");
            using (var manager = new SearchTableManager(path, string.Empty, SearchTableType.Article))
            {
                // Building for a path with no database fails, creates no table and leaves no file
                // behind.
                Assert.Equal(NonQueryResult.fail, manager.BuildSearchTableInDb(Languages, ArticleInfos, true, false));
                Assert.False(manager.DoesTableExist("SearchTable"));
            }
            Assert.False(File.Exists(path));
        }
    }
}
