namespace NewDatabaseSupport
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Dial.Dialux;
    using Dial.Graphics;
    using SearchTableWorks;
    using SearchTableWorksEnums;
    using Structure;

    /// <summary>
    /// The catalogue's access to one catalogue database: its version, its search table (built
    /// after the search profile when missing), the result grid, the article details and the
    /// sending of articles to the host program.
    /// </summary>
    public class NewDbSupporter
    {
        private const string SearchTableName = "SearchTable";

        private readonly SearchTableProfile _searchProfile;

        private readonly SearchTableManager _searchTableManager;

        /// <param name="path">The path of the database file.</param>
        /// <param name="password">The password of the database file.</param>
        /// <param name="searchProfile">A SearchTableProfile serialized by the BinaryFormatter.</param>
        public NewDbSupporter(string path, string password, byte[] searchProfile)
        {
            this.Dba = new DBA(path);
            this._searchProfile = SearchTableProfile.CreateFromBinary(searchProfile);
            this._searchTableManager = new SearchTableManager(path, password, this._searchProfile.SearchTableType);
        }

        public DBA Dba { get; private set; }

        /// <summary>
        /// Parses columns named ProductPart_SearchCategory (e.g. "Article_ArticleName"), divided by
        /// the separator, into pairs of the enums' numbers.
        /// </summary>
        /// <exception cref="FormatException">A column names no product part and category.</exception>
        public static List<KeyValuePair<int, int>> ColumnsToEnumList(string columns, string separator)
        {
            var result = new List<KeyValuePair<int, int>>();
            foreach (string column in columns.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0))
            {
                int index = column.IndexOf('_');
                ProductParts part;
                SearchCategories category;
                while (index > 0 && !(Enum.TryParse(column.Substring(0, index), false, out part) && Enum.TryParse(column.Substring(index + 1), false, out category) && Enum.IsDefined(typeof(ProductParts), part) && Enum.IsDefined(typeof(SearchCategories), category)))
                {
                    index = column.IndexOf('_', index + 1);
                }

                if (index < 0)
                {
                    throw new FormatException("No product part and category: " + column);
                }

                part = (ProductParts)Enum.Parse(typeof(ProductParts), column.Substring(0, index));
                category = (SearchCategories)Enum.Parse(typeof(SearchCategories), column.Substring(index + 1));
                result.Add(new KeyValuePair<int, int>((int)part, (int)category));
            }

            return result;
        }

        /// <summary>
        /// True when the database's structure version is at least the one this program requires.
        /// </summary>
        public bool CheckDbVersion()
        {
            return this.WithConnection(() =>
            {
                try
                {
                    return new Version(this.Dba.GetDatabaseStatus("DBStructure", false)) >= new Version(DBA.MinRequiredDBStructure);
                }
                catch
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Builds the search table after the search profile when it is missing or empty, or always
        /// with overwrite, and waits for the build to end.
        /// </summary>
        /// <returns>True when the search table is there.</returns>
        public bool CheckAndBuildSearchTable(bool overwrite, bool alwaysRefill)
        {
            bool tableExists = this._searchTableManager.DoesTableExist(SearchTableName);
            if (!overwrite && tableExists && !this._searchTableManager.IsTableEmpty(SearchTableName))
            {
                return true;
            }

            var result = NonQueryResult.fail;
            using (var finished = new ManualResetEventSlim())
            {
                RunWorkerCompletedEventHandler onFinished = (sender, e) =>
                {
                    result = e.Error == null && e.Result is NonQueryResult ? (NonQueryResult)e.Result : NonQueryResult.fail;
                    finished.Set();
                };

                // The build reports its end through the current synchronization context. Mono's window context
                // posts to the first window thread of the process, so the build starts without one and ends on
                // a pool thread; a window's thread meanwhile keeps its messages going.
                SynchronizationContext context = SynchronizationContext.Current;
                this._searchTableManager.OnFinished += onFinished;
                try
                {
                    SynchronizationContext.SetSynchronizationContext(null);
                    try
                    {
                        // An empty table is made anew, since the build leaves an existing table's structure alone.
                        this._searchTableManager.BuildSearchTableInDb(this._searchProfile.Languages, this._searchProfile.Criteria, overwrite || tableExists, alwaysRefill);
                    }
                    finally
                    {
                        SynchronizationContext.SetSynchronizationContext(context);
                    }

                    while (!finished.Wait(20))
                    {
                        if (context is WindowsFormsSynchronizationContext)
                        {
                            Application.DoEvents();
                        }
                    }
                }
                finally
                {
                    this._searchTableManager.OnFinished -= onFinished;
                }
            }

            return result == NonQueryResult.ok && this._searchTableManager.DoesTableExist(SearchTableName);
        }

        public bool IsLanguageInSearchTable(int lcid)
        {
            return this._searchTableManager.IsLangIdInSearchTable(lcid);
        }

        public DataTable GetDataBaseSearchTable(int lcid)
        {
            return this._searchTableManager.GetSearchTableFromDb(lcid);
        }

        /// <summary>
        /// One row per article of the ids with a column per field (ProductPart_SearchCategory) and
        /// the columns ArticleNodeId and Article_LDC; Article_DescriptionId and Article_Picture only
        /// when the search table holds them, else the details are read by the article.
        /// </summary>
        public DataTable GetResultTable(int lcid, List<int> ids, List<KeyValuePair<int, int>> fields)
        {
            DataTable table;
            List<KeyValuePair<ProductParts, SearchCategories>> infoList = fields.Select(x => new KeyValuePair<ProductParts, SearchCategories>((ProductParts)x.Key, (SearchCategories)x.Value)).ToList();
            this._searchTableManager.GetArticleInfoTable(lcid, out table, new List<int>(ids), false, infoList);
            if (table != null)
            {
                foreach (string column in new[] { "Article_DescriptionId", "Article_Picture" })
                {
                    if (table.Rows.Cast<DataRow>().All(row => row.IsNull(column)))
                    {
                        table.Columns.Remove(column);
                    }
                }
            }

            return table;
        }

        public string GetProductDescription(int articleId, int lcid)
        {
            Article article = this.WithConnection(() => this.Dba.GetLuminaireUsingFileCache(articleId, lcid));
            return article == null ? string.Empty : article.GetDescription(lcid) ?? string.Empty;
        }

        public string GetProductDescriptionById(int descriptionId, int lcid)
        {
            LanguageDependentInformation description = this.WithConnection(() => this.Dba.GetLanguageDependentInformation(descriptionId, lcid, false));
            return description == null ? string.Empty : description.Content ?? string.Empty;
        }

        public Image GetProductImage(int articleId, int lcid)
        {
            Article article = this.WithConnection(() => this.Dba.GetLuminaireUsingFileCache(articleId, lcid));
            return article == null || article.Picture == null ? null : Imaging.ByteToImage(article.Picture.BinaryContent);
        }

        public Image GetProductImageById(int pictureId, int lcid)
        {
            File picture = this.WithConnection(() => this.Dba.GetFile(pictureId, true, false));
            return picture == null ? null : Imaging.ByteToImage(picture.BinaryContent);
        }

        /// <summary>
        /// The light-distribution picture of the photometry file with that id, the given size wide.
        /// </summary>
        public Image GetProductLdc(int ldcId, int lcid, int width)
        {
            File photometryFile = this.WithConnection(() => this.Dba.GetFile(ldcId, true, false));
            if (photometryFile == null || photometryFile.BinaryContent == null)
            {
                return null;
            }

            return new Photometry(photometryFile.BinaryContent, photometryFile.FileName).GetPictureAsImage(width);
        }

        /// <summary>
        /// Sends the article to the host program's project.
        /// </summary>
        /// <param name="checkDialuxIsRunning">True to send nothing when the host program does not run.</param>
        /// <returns>False when nothing was sent.</returns>
        public bool SendSelectedArticleToDialux(int articleId, int lcid, bool checkDialuxIsRunning)
        {
            if (checkDialuxIsRunning && !DIALuxProgram.IsRunning())
            {
                return false;
            }

            Article article = this.WithConnection(() => this.Dba.GetLuminaireUsingFileCache(articleId, lcid));
            if (article == null)
            {
                return false;
            }

            ULDEngine.CreateULDAndSendToProject(article);
            return true;
        }

        /// <summary>
        /// Reads with the database connection open; a connection opened here is closed again.
        /// </summary>
        private T WithConnection<T>(Func<T> read)
        {
            bool wasOpen = this.Dba.State == ConnectionState.Open;
            if (!wasOpen)
            {
                this.Dba.OpenDBConnection();
            }

            try
            {
                return read();
            }
            finally
            {
                if (!wasOpen)
                {
                    this.Dba.CloseDBConnection();
                }
            }
        }
    }
}
