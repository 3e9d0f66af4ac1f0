/*
 * Builds a throwaway catalogue by running the CatalogueExample program into a temp folder and
 * gives the search table tests small helpers over it. Query opens a DBA on the path for one piece
 * of work and closes it even when the work throws, and the other database helpers go through it,
 * so no connection stays open between calls. Finish hooks a one-shot handler to the manager's
 * OnFinished, starts the build under a chosen SynchronizationContext and blocks until the event
 * arrives or three minutes pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using SearchTableWorks;
using SearchTableWorksEnums;
using Structure;
using StructureEnums;
using Xunit;

namespace Tests.SearchTableWorks
{
    /// <summary>
    /// A catalogue database made by the 005 example (DL-100, DL-200 and PL-300, texts in 0, 2057
    /// and 1031, lamps LED 20W and LED 35W) in its own temp folder, with an accessory for DL-100,
    /// and the wait for a search table build.
    /// </summary>
    internal static class SearchTableDatabase
    {
        internal const int English = 2057;
        internal const int German = 1031;

        /// <summary>
        /// Language 0 is the base text; Build passes this list, so the table is built for all
        /// three.
        /// </summary>
        internal static readonly List<int> Languages = new List<int> { 0, English, German };

        internal static string Create()
        {
            var folder = Path.Combine(Path.GetTempPath(), "searchtable-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "Catalogue.dxb");
            // The example's entry point gets the database path as its only argument; an exit code
            // other than 0 fails here rather than later on a missing file.
            Assert.Equal(0, Assembly.Load("CatalogueExample").EntryPoint.Invoke(null, new object[] { new[] { path } }));
            return path;
        }

        /// <summary>The luminaires' node ids by their number.</summary>
        internal static Dictionary<string, int> ArticleIds(string path)
        {
            var ids = new Dictionary<string, int>();
            foreach (DataRow row in Query(path, dba => dba.GetLuminaireTable()).Rows)
            {
                // A repeated InternalIdentifier keeps the last row's node id.
                ids[(string)row["InternalIdentifier"]] = Convert.ToInt32(row["ArticleNodeID"]);
            }
            return ids;
        }

        /// <summary>
        /// Saves an accessory with name and number (language 0 and English) and gives the luminaire
        /// an accessory combination holding it.
        /// </summary>
        internal static int AddAccessory(string path, int articleNodeId, string name, string englishName, string number)
        {
            return Query(path, dba =>
            {
                var accessoryId = dba.CreateNewNode((int)NodeTypes.Accessory, 0, number, false);
                SaveText(dba, accessoryId, LanguageDependentInfoTypes.Name, name, englishName);
                SaveText(dba, accessoryId, LanguageDependentInfoTypes.Number, number, number);
                // The combination row takes the next free ID of its table, and the article link
                // then points at that ID.
                var combiId = dba.GetNextFreeID("AccessoryCombinations", "ID", false);
                dba.ExecuteDBNonQuery("INSERT INTO AccessoryCombinations (ID, AccessoryNodeId, OrderNo) VALUES (" + combiId + ", " + accessoryId + ", 0)");
                dba.ExecuteDBNonQuery("INSERT INTO ArticleAccessoryModifications (ArticleNodeId, AccessoryCombinationId) VALUES (" + articleNodeId + ", " + combiId + ")");
                return accessoryId;
            });
        }

        /// <summary>
        /// Stores content under language 0 with the English text as its translation, then links the
        /// saved info to the node by its ID.
        /// </summary>
        private static void SaveText(DBA dba, int nodeId, LanguageDependentInfoTypes type, string content, string english)
        {
            var info = new LanguageDependentInformation
            {
                ID = dba.GetNextFreeID("LanguageDependentInfo", "ID", false),
                Content = content,
                InformationTypeID = (int)type,
                DialDefined = 1,
                LangID = 0,
                SaveTranslations = true
            };
            info.Translations.Add(English, english);
            dba.SaveLanguageDependentInformation(info);
            dba.CreateLink(nodeId, TableNames.Node, info.ID, TableNames.LanguageDependentInformation);
        }

        internal static T Query<T>(string path, Func<DBA, T> work)
        {
            var dba = new DBA(path);
            dba.OpenDBConnection();
            // try/finally closes the connection whether work returns or throws, so a failed
            // assertion inside work leaves no open database.
            try
            {
                return work(dba);
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        internal static DataTable Query(string path, string sql)
        {
            return Query(path, dba => dba.ExecuteDBQuery(sql));
        }

        /// <summary>
        /// Starts the build and waits for OnFinished. The worker reports through the given context,
        /// by default through the thread pool, not through the test runner's context.
        /// </summary>
        internal static RunWorkerCompletedEventArgs Finish(SearchTableManager manager, Func<SearchTableManager, NonQueryResult> start, SynchronizationContext workerContext = null)
        {
            RunWorkerCompletedEventArgs finished = null;
            using (var done = new ManualResetEventSlim())
            {
                RunWorkerCompletedEventHandler onFinished = (sender, e) =>
                {
                    finished = e;
                    done.Set();
                };
                manager.OnFinished += onFinished;
                var context = SynchronizationContext.Current;
                // The context is swapped only around start and restored in finally, so start runs
                // with workerContext while the test thread gets its own context back afterwards.
                SynchronizationContext.SetSynchronizationContext(workerContext);
                try
                {
                    start(manager);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
                // The handler sets done from the worker's side; if three minutes pass first, the
                // assert fails.
                Assert.True(done.Wait(TimeSpan.FromMinutes(3)), "OnFinished was not raised.");
                // Removing the handler lets the same manager be finished again without this call's
                // handler writing into its variables.
                manager.OnFinished -= onFinished;
            }
            // An error in the completed event fails the test before its Result is used.
            Assert.Null(finished.Error);
            return finished;
        }

        internal static NonQueryResult Build(SearchTableManager manager, List<KeyValuePair<ProductParts, SearchCategories>> infos)
        {
            return (NonQueryResult)Finish(manager, m => m.BuildSearchTableInDb(Languages, infos, true, false)).Result;
        }

        internal static KeyValuePair<ProductParts, SearchCategories> Info(ProductParts part, SearchCategories category)
        {
            return new KeyValuePair<ProductParts, SearchCategories>(part, category);
        }
    }
}
