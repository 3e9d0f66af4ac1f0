using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using Dial.Infrastructure.IO;
using Dial.Infrastructure.Logging;
using PhotometrySuite.Import.Parallelism;
using SearchTableWorksEnums;
using Structure;
using Structure_Enums;
using System.Threading;
using System.Collections;
using System.Windows.Forms;

namespace SearchTableWorks
{
    public partial class SearchTableManager : IDisposable
    {
        private ILogger _logger = LoggerFactory.Instance.CreateForType<SearchTableManager>();
        private readonly BackgroundWorker _backgroundWorker;
        private OleDatabaseAccess _oleDatabaseAccess;
        private string _databasePath = null;
        private string _databasePassword = string.Empty;
        private DataTable _table;
        private Dictionary<int, Dictionary<int, string>> _productTypeNames;
        private List<KeyValuePair<string, string>> _searchTableFields;
        private List<EntryError> _errors = null;
        private bool _isUpdate = false;
        private SearchTableType _searchTableType = SearchTableType.Article;
        private CancellationToken _cancellationToken;

        // Fields to build Article and Lamp SearchTable both
        private bool _buildBothSearchTables = false;
        private List<int> _langIds = null;
        private List<KeyValuePair<ProductParts, SearchCategories>> _infosToUse = null;
        private bool _overwrite = false;
        private bool _alwaysRefill = false;
        private bool _nagMode = false;

        private readonly List<KeyValuePair<ProductParts, SearchCategories>> _unimplementedCombinations =
            new List<KeyValuePair<ProductParts, SearchCategories>>();

        public BackgroundWorker BackgroundWorker => _backgroundWorker;
        public int LangId
        {
            get;
            private set;
        }

        /// <summary>
        /// Combinations of ProductPart / Criteria, which cannot yet be imported. They are in the Article Searchtable, but not in the ArticleImportTemplate.
        /// </summary>
        public List<KeyValuePair<ProductParts, SearchCategories>> UnimplementedCombinations
        {
            get
            {
                return new List<KeyValuePair<ProductParts, SearchCategories>>(_unimplementedCombinations);
            }
        }

        private int _compressionArticleInterval = 1000;

        private string _searchTableDbName = "SearchTable";

        private string _searchTableName = "SearchTable{0}";

        private string _xmlSchemaFileName = "SearchTableSchema({0}).xml";

        private string _xmlTableFileName = "SearchTable({0}).xml";

        private string _zipFileName = "SearchTable({0}).zip";

        private readonly Hashtable _lampCache = new Hashtable();

        /// <summary>
        /// String value of mounting type cache
        /// Key is GUID of MountingType
        /// Value is a pair, which consist type of MountingType and string text value of mounting type
        /// </summary>
        private readonly Hashtable _mountingTypeNameCache = new Hashtable();

        /// <summary>
        /// Generates a base SearchTableManager, but is initialized only with a skeleton of informations. It can be used for some functions, 
        /// for example building or updating the SearchTable. The reason being, that these functions mostly needed the backgroundworker and the
        /// FieldList and Used LanguageList.
        /// </summary>
        public SearchTableManager()
        {
            MultipleValueCriteria = new List<MultiValueInformation>();
            _backgroundWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            _backgroundWorker.DoWork += m_BW_DoWork;
            _backgroundWorker.ProgressChanged += m_BW_ProgressChanged;
            _backgroundWorker.RunWorkerCompleted += m_BW_RunWorkerCompleted;
        }

        /// <param name="path">The path of the database file.</param>
        /// <param name="passwd">The password of the database file.</param>
        public SearchTableManager(string path, string passwd)
            : this(path, passwd, SearchTableType.Article)
        {
        }

        /// <param name="path">The path of the database file.</param>
        /// <param name="passwd">The password of the database file.</param>
        public SearchTableManager(string path, string passwd, SearchTableType searchTableType)
            : this()
        {
            InitializeSearchTableManager(path, passwd, searchTableType);
        }

        /// <param name="path">The path of the database file.</param>
        /// <param name="passwd">The password of the database file.</param>
        public SearchTableManager(string path, string passwd, SearchTableType searchTableType,
            CancellationToken cancellationToken)
            : this()
        {
            _cancellationToken = cancellationToken;
            InitializeSearchTableManager(path, passwd, searchTableType);
        }

        private void InitializeSearchTableManager(string path, string passwd, SearchTableType searchTableType)
        {
            _databasePath = path;
            _databasePassword = passwd;
            _oleDatabaseAccess = new OleDatabaseAccess(_databasePath, _databasePassword);
            _searchTableType = searchTableType;

            _searchTableFields = new List<KeyValuePair<string, string>>();
            _searchTableFields.Add(new KeyValuePair<string, string>("ArticleNodeId", "INT"));
            _searchTableFields.Add(new KeyValuePair<string, string>("LanguageId", "INT"));
            _searchTableFields.Add(new KeyValuePair<string, string>("ProductPart", "VARCHAR(255)"));
            _searchTableFields.Add(new KeyValuePair<string, string>("Category", "VARCHAR(255)"));
            _searchTableFields.Add(new KeyValuePair<string, string>("Value", "MEMO"));
            _searchTableFields.Add(new KeyValuePair<string, string>("NumericValue", "DOUBLE"));
            _searchTableFields.Add(new KeyValuePair<string, string>("Id", "INT"));
            _searchTableFields.Add(new KeyValuePair<string, string>("ParentId", "INT"));
        }

        private void LoadArticleSearchTableSetting()
        {
            SearchTableManager.SqlCommands.SearchTableType = _searchTableType;

            _searchTableDbName = "SearchTable";

            _searchTableName = "SearchTable{0}";

            _xmlSchemaFileName = "SearchTableSchema({0}).xml";

            _xmlTableFileName = "SearchTable({0}).xml";

            _zipFileName = "SearchTable({0}).zip";
        }

        private void LoadLampSearchTableSetting()
        {
            SearchTableManager.SqlCommands.SearchTableType = _searchTableType;

            _searchTableDbName = "LampSearchTable";

            _searchTableName = "LampSearchTable{0}";

            _xmlSchemaFileName = "LampSearchTableSchema({0}).xml";

            _xmlTableFileName = "LampSearchTable({0}).xml";

            _zipFileName = "LampSearchTable({0}).zip";
        }

        /// <summary>
        /// Gets or sets database path.
        /// </summary>
        public string DbPath
        {
            get
            {
                return _databasePath;
            }
            set
            {
                _databasePath = value;
            }
        }

        /// <summary>
        /// Gets or sets database password.
        /// </summary>
        public string Passwd
        {
            get
            {
                return _databasePassword;
            }
            set
            {
                _databasePassword = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether action is creating or updating the searchtable.
        /// </summary>
        public bool IsUpdate
        {
            get
            {
                return _isUpdate;
            }
        }

        /// <summary>
        /// Errors that occured while creating or updating the searchtable.
        /// </summary>
        public List<EntryError> Errors
        {
            get
            {
                return _errors;
            }
        }

        public List<MultiValueInformation> MultipleValueCriteria { get; private set; }

        public DataTable SearchTable
        {
            get { return _table; }
        }

        /// <summary>
        /// is called when the work is done.
        /// The e.Result can be casted to NonQueryResult
        /// </summary>
        [Description("is called when the work is done. The e.Result can be casted to NonQueryResult")]
        public event RunWorkerCompletedEventHandler OnFinished;

        /// <summary>
        /// reports the process percentage of creating the SearchTable
        /// </summary>
        [Description("reports the process percentage of creating the SearchTable")]
        public event ProgressChangedEventHandler OnProgressChanged;

        /// <summary>
        /// Updates or adds (if they dont already exists) the keys DBTimeStamp and DBType in the _DatabaseStatus table in the database.
        /// </summary>
        public void SetDatabaseStatus()
        {
            var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameter.Add(new OleDatabaseCommandParameter("Value:", OleDbType.BigInt, DateTime.UtcNow.Ticks));
            parameter.Add(new OleDatabaseCommandParameter("Property:", OleDbType.VarWChar, "DBTimeStamp"));
            if (_oleDatabaseAccess.ExecuteDBNonQuery("UPDATE _DatabaseStatus SET [Value]=[Value:] WHERE Property=[Property:]", parameter, false) < 1)
            {
                _oleDatabaseAccess.ExecuteDBNonQuery("INSERT INTO _DatabaseStatus ([Value], [Property]) VALUES ([Value:], [Property:])", parameter, false);
            }

            parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameter.Add(new OleDatabaseCommandParameter("Value:", OleDbType.VarWChar, "Catalogue"));
            parameter.Add(new OleDatabaseCommandParameter("Property:", OleDbType.VarWChar, "DBType"));
            if (_oleDatabaseAccess.ExecuteDBNonQuery("UPDATE _DatabaseStatus SET [Value]=[Value:] WHERE Property=[Property:]", parameter, false) < 1)
            {
                _oleDatabaseAccess.ExecuteDBNonQuery("INSERT INTO _DatabaseStatus ([Value], [Property]) VALUES ([Value:], [Property:])", parameter, false);
            }
        }

        public NonQueryResult BuildSearchTableInDb(List<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, List<int> articleIds, bool overwrite, bool alwaysRefill)
        {
            return BuildSearchTableInDb(langIds, infosToUse, articleIds, overwrite, alwaysRefill, false);
        }

        /// <summary>
        /// Builds the searchtable in the datbase with an Backgroundworker. It is create for the given data. This is an synchronized method, but internally it starts
        /// the backgroundworker. So this means, it returns immediatly, but only creates a special NonQueryResult, if the creation of the searchtable could not be started.
        /// So it is necessary to to check when the searchtable is build and what the result of the processing is.
        /// </summary>
        /// <param name="langIds">All Language ids of the languages that are build together.</param>
        /// <param name="infosToUse">Informations about the article can be indicated.</param>
        /// <param name="overwrite">If true, the existing table will be overwritten with completly new data.</param>
        /// <param name="alwaysRefill">if true the searchtable should always be filled with all data.</param>
        /// <returns>A proper result of the build NonQueryResult.</returns>
        public NonQueryResult BuildSearchTableInDb(List<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, bool overwrite, bool alwaysRefill)
        {
            return BuildSearchTableInDb(langIds, infosToUse, overwrite, alwaysRefill, false);
        }

        public NonQueryResult BuildSearchTableInDb(List<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, bool overwrite, bool alwaysRefill, bool nagMode)
        {
            // A Both request runs as two passes: this call builds the article table and stores its
            // arguments, and the next call through here, seeing the flag, switches to lamps and
            // clears the flag so the sequence ends after the second pass.
            if (_buildBothSearchTables)
            {
                _buildBothSearchTables = false;
                _searchTableType = SearchTableType.Lamp;
            }

            if (_searchTableType == SearchTableType.Both)
            {
                _buildBothSearchTables = true;
                _langIds = langIds;
                _infosToUse = infosToUse;
                _overwrite = overwrite;
                _alwaysRefill = alwaysRefill;
                _nagMode = nagMode;

                // The pending request is stored above before the type is narrowed to Article, so
                // the lamp pass can reuse the same languages, infos and flags.
                _searchTableType = SearchTableType.Article;
            }

            List<int> articleIdList;
            QueryResult queryResult;
            if (_searchTableType == SearchTableType.Article)
            {
                LoadArticleSearchTableSetting();

                queryResult = GetArticleNodeIdListForTableBuilding(out articleIdList);
            }
            else if (_searchTableType == SearchTableType.Lamp)
            {
                LoadLampSearchTableSetting();

                queryResult = GetAllLampNodeIds(out articleIdList);
            }
            else
            {
                throw new NotImplementedException(_searchTableType.ToString());
            }

            if (queryResult == QueryResult.ok)
            {
                return BuildSearchTableInDb(langIds, infosToUse, articleIdList, overwrite, alwaysRefill, nagMode);
            }

            // Any result other than ok or fail, such as notActivated, is reported as nonActivated
            // instead of fail, so callers can tell "nothing ran" from "the query broke".
            if (queryResult != QueryResult.fail)
            {
                return NonQueryResult.nonActivated;
            }

            return NonQueryResult.fail;
        }

        public NonQueryResult UpdateSearchTableInDB(List<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, List<int> deleteList, List<int> changeList, List<int> addList)
        {
            // The update flag is never reset here, so later builds on this instance also delete
            // existing entries for their article ids before refilling.
            _isUpdate = true;

            DeleteEntries(deleteList);

            // Changed entries are rebuilt like new ones after the deleted ones are removed. This
            // appends to the caller's add list, so the caller sees the merged list afterwards.
            addList.AddRange(changeList);

            return BuildSearchTableInDb(langIds, infosToUse, addList, false, false, false);
        }

        public NonQueryResult BuildSearchTableInDb(List<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, List<int> articleIds, bool overwrite, bool alwaysRefill, bool nagMode)
        {
            if (langIds == null)
            {
                throw new ArgumentNullException(nameof(langIds));
            }

            if (infosToUse == null)
            {
                throw new ArgumentNullException(nameof(infosToUse));
            }

            if (articleIds == null)
            {
                throw new ArgumentNullException(nameof(articleIds));
            }

            // If the connection is already open, the caller owns it. This method opens it only
            // when it was closed and never closes it, because the background worker still needs
            // it.
            bool inTransaction = _oleDatabaseAccess.State == ConnectionState.Open;
            NonQueryResult result = NonQueryResult.nonActivated;

            if (!inTransaction)
            {
                _oleDatabaseAccess.OpenDBConnection();
            }

            if (_oleDatabaseAccess.State == ConnectionState.Open)
            {
                _logger.Info("Creating SearchTableStructure");
                result = CreateSearchTableStructure(overwrite);

                // Old rows for these articles are removed only when the table is kept and refilled
                // or updated. With overwrite the structure step already starts from a fresh table,
                // so there is nothing to delete.
                if (!overwrite && result != NonQueryResult.fail && (alwaysRefill || _isUpdate))
                {
                    result = DeleteEntries(articleIds);
                }

                // The worker starts only on ok. Any other result is passed to the completion
                // handler at once, so OnFinished is raised in every case and callers waiting on it
                // are not left hanging.
                if (result == NonQueryResult.ok)
                {
                    _logger.Info("Starting Backgroundworker");
                    // RunWorkerAsync throws if the worker is still busy, so a second build must
                    // wait until OnFinished has been raised.
                    _backgroundWorker.RunWorkerAsync(new BwArgument(articleIds, infosToUse, langIds, nagMode));
                }
                else
                {
                    m_BW_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(result, null, false));
                }
            }
            else
            {
                // The connection could not be opened. The result is still nonActivated here, and
                // the caller is told through the completion handler.
                m_BW_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(result, null, false));
            }

            return result;
        }

        private QueryResult GetAllLampNodeIds(out List<int> lampNodeIds)
        {
            QueryResult queryResult = QueryResult.notActivated;
            lampNodeIds = new List<int>();

            DBA dbaObj = new DBA(_databasePath);

            // The cache setting is applied before the connection opens, so GetLampList reads
            // through the cache for this DBA.
            StructureCacheSettings.SetDbaCache(dbaObj);

            dbaObj.OpenDBConnection();
            DataTable lampTable;
            Dictionary<int, int> lampNodeIdCollection = new Dictionary<int, int>();
            try
            {
                lampTable = dbaObj.GetLampList(0, false, false);
            }
            catch
            {
                lampTable = null;
                queryResult = QueryResult.fail;
            }
            finally
            {
                dbaObj.CloseDBConnection();
            }

            if (lampTable != null)
            {
                // The dictionary removes duplicate IDs that appear on several rows. For example,
                // rows 5, 7, 5 give the node list 5, 7.
                int lampNodeId;
                foreach (DataRow row in lampTable.Rows)
                {
                    lampNodeId = Convert.ToInt32(row["ID"]);
                    lampNodeIdCollection[lampNodeId] = lampNodeId;
                }

                lampNodeIds = new List<int>(lampNodeIdCollection.Keys);

                queryResult = QueryResult.ok;
            }

            return queryResult;
        }

        private void AddErrorToList(EntryError error)
        {
            // The error list is created on first use, so Errors stays null until an error has been
            // recorded.
            if (_errors == null)
            {
                _errors = new List<EntryError>();
            }

            _errors.Add(error);
        }

        public bool DoesTableExist(string tableName)
        {
            bool result;
            DataTable schemaTable = null;
            OleDatabaseConnection oleDatabaseConnection = new OleDatabaseConnection(_databasePath, _databasePassword);
            try
            {
                oleDatabaseConnection.Open();
                if (oleDatabaseConnection.State == ConnectionState.Open)
                {
                    // The restriction array follows the OLE DB Tables schema columns (catalog,
                    // schema, name, type), so only user tables with this exact name match.
                    schemaTable = oleDatabaseConnection.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] {null, null, tableName, "TABLE"});
                }

                result = schemaTable != null && schemaTable.Rows.Count > 0;
            }
            catch
            {
                result = false;
            }
            finally
            {
                oleDatabaseConnection.Close();
            }

            return result;
        }

        public bool IsTableEmpty(string tableName)
        {
            var result = true;
            var oleDatabaseConnection = new OleDatabaseConnection(_databasePath, _databasePassword);
            try
            {
                oleDatabaseConnection.Open();
                if (oleDatabaseConnection.State == ConnectionState.Open)
                {
                    using OleDatabaseCommand command = new OleDatabaseCommand(oleDatabaseConnection.Reference, string.Format("SELECT COUNT(*) FROM [{0}];", tableName));
                    var tableObj = command.Execute();
                    if (tableObj is DataTable table)
                    {
                        result = table.Rows.Count == 0 || Convert.ToInt32(table.Rows[0][0]) == 0;
                    }
                }
            }
            catch
            {
                result = true;
            }
            finally
            {
                oleDatabaseConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns true if there exists infos for the given language id in the database, otherwise false - is also false, if the infos could not be checked.
        /// </summary>
        public bool IsLangIdInDatabase(int lcid)
        {
            bool result = false;
            // The same ownership rule applies here: the method closes the connection only if it
            // opened it, so an open connection held by the caller stays open.
            bool inTransaction = _oleDatabaseAccess.State == ConnectionState.Open;

            if (!inTransaction)
            {
                _oleDatabaseAccess.OpenDBConnection();
            }

            try
            {
                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameter.Add(new OleDatabaseCommandParameter("langId", OleDbType.Integer, lcid));

                    var count = _oleDatabaseAccess.ExecuteScalarDBQuery(SqlCommands.CheckLangDepInfosForLanguage, parameter, false);

                    // The scalar must come back as a boxed int. Any other numeric type, or null,
                    // gives false.
                    if (count is int && (int)count > 0)
                    {
                        result = true;
                    }
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (!inTransaction)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }


            return result;
        }

        /// <summary>
        /// Returns true if there exists infos for the given language id in the searchtable in the database, otherwise false - is also false, if the infos could not be checked.
        /// </summary>
        public bool IsLangIdInSearchTable(int lcid)
        {
            bool result = false;
            bool inTransaction = _oleDatabaseAccess.State == ConnectionState.Open;

            if (!inTransaction)
            {
                _oleDatabaseAccess.OpenDBConnection();
            }

            try
            {
                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameter.Add(new OleDatabaseCommandParameter("langId", OleDbType.Integer, lcid));

                    using DataTable langIdTable = _oleDatabaseAccess.ExecuteDBQuery(SqlCommands.CheckSearchTableForLanguage, parameter, false);
                    result = langIdTable != null && langIdTable.Rows.Count > 0;
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (!inTransaction)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the information table.
        /// </summary>
        /// <param name="langId">The language id of the informations.</param>
        /// <param name="table">Table wich contains the informations in the given language.</param>
        /// <returns></returns>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table)
        {
            return GetArticleInfoTable(langId, out table, null, false, null);
        }

        /// <summary>
        /// Returns the information table, reloading the search table first.
        /// All Products are in this table, each product has only 1 row and a new field ArticleNodeId.
        /// Each Characteristic (Product_Criteria) is a new column with the value.
        /// Values that occur more than one time are delimited by values delimiter witch is indicated in the settings.
        /// Multiple values are not in a Key - value relationship, we need this relationship for the publication
        /// and catalog generation (Values of multiple values, and their related Export parameter ids).
        /// </summary>
        /// <param name="langId">Language id of the language of the infos that should be loaded.</param>
        /// <param name="table">The returned table with the informations.</param>
        /// <returns>Returns a query result to indicate the process was successfull.</returns>
        public QueryResult GetNewArticleInfoTable(int langId, out DataTable table)
        {
            return GetArticleInfoTable(langId, out table, null, true, null);
        }

        /// <summary>
        /// Returns the information table.
        /// </summary>
        /// <param name="filteredArticleIds">The articleids to use</param>
        /// <param name="langId">The language id of the informations.</param>
        /// <param name="table">Table wich contains the informations in the given language that are indicated by the articles.</param>
        /// <returns>A queryResult to indicate how the process was successfull</returns>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds)
        {
            return GetArticleInfoTable(langId, out table, filteredArticleIds, false, null);
        }

        /// <summary>
        /// Returns the information table.
        /// </summary>
        /// <param name="filteredArticleIds">The articleids to use</param>
        /// <param name="langId">The language id of the informations.</param>
        /// <param name="table">Table wich contains the informations in the given language that are indicated by the articles.</param>
        /// <returns>A queryResult to indicate how the process was successfull</returns>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds, bool overrideExisting)
        {
            return GetArticleInfoTable(langId, out table, filteredArticleIds, overrideExisting, null);
        }

        /// <summary>
        /// Returns the information table. If a list with informations is given only the indicated product parts and criterias are used.
        /// </summary>
        /// <param name="filteredArticleIds">The articleids to use</param>
        /// <param name="langId">The language id of the informations.</param>
        /// <param name="table">Table wich contains the informations in the given language that are indicated by the articles.</param>
        /// <returns>A queryResult to indicate how the process was successfull</returns>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds, bool overrideExisting, List<KeyValuePair<ProductParts, SearchCategories>> infoList)
        {
            QueryResult queryResult = QueryResult.ok;

            table = null;
            // The non-short-circuit | has the same effect as || on bools. The cached table is
            // reloaded when nothing is loaded, when a reload is forced, or when a different
            // language is requested. The XML copy is tried first, and the database is used only if
            // it cannot be read.
            if ((_table == null) | overrideExisting
                || (LangId != langId))
            {
                if (!ReadLanguageDependendXmlTable(langId))
                {
                    queryResult = PreFilterDbTable(langId);
                }
            }

            if (queryResult != QueryResult.ok)
            {
                return queryResult;
            }

            List<int> articleIdList;
            bool useAllArticles = false;
            if (filteredArticleIds != null)
            {
                articleIdList = filteredArticleIds;
                queryResult = QueryResult.ok;
            }
            else
            {
                useAllArticles = true;
                articleIdList = new List<int>();
            }

            // The ids are sorted here so BinarySearch below works. When a filter list is passed
            // in, it is sorted in place, so the caller's list changes order.
            articleIdList.Sort();

            List<string> productParts = new List<string>();
            List<string> searchCriterias = new List<string>();

            if (queryResult == QueryResult.ok)
            {
                table = new DataTable();
                if (_searchTableType == SearchTableType.Article)
                {
                    // The ArticleNodeId column is added only for article tables, and rows below
                    // write ArticleNodeId only when the column is present.
                    table.Columns.Add("ArticleNodeId");
                }

                table.Columns.Add("Article_LDC");
                table.Columns.Add("Article_DescriptionId");
                table.Columns.Add("Article_Picture");

                if (infoList == null)
                {
                    // With no info list, only the Article part is selected. Its None category adds
                    // an Article_None column.
                    infoList = new List<KeyValuePair<ProductParts, SearchCategories>>();
                    infoList.Add(new KeyValuePair<ProductParts, SearchCategories>(ProductParts.Article, SearchCategories.None));
                }

                string columnName;
                // Multivalues are always created as additional values written bei the delimiters, but we need the EXPORTPARAMETERIDs also.
                Dictionary<string, MultiValueInformation> multi = new Dictionary<string, MultiValueInformation>();
                if (MultipleValueCriteria != null)
                {
                    foreach (MultiValueInformation multiValueInfo in MultipleValueCriteria)
                    {
                        columnName = string.Format("{0}_{1}", multiValueInfo.ProductPart, multiValueInfo.SearchCategory);
                        // Only the first entry for each column name counts, and its printed
                        // counter is reset for this build. The counter is shared with
                        // MultipleValueCriteria, so it carries over between calls.
                        if (!multi.ContainsKey(columnName))
                        {
                            multiValueInfo.PrintedItems = 0;
                            multi.Add(columnName, multiValueInfo);
                        }
                    }
                }

                Hashtable productPartsInColl = new Hashtable();
                Hashtable searchCriteriasInColl = new Hashtable();

                foreach (var entryInfo in infoList)
                {
                    var productPartName = entryInfo.Key.ToString();
                    var categoryName = entryInfo.Value.ToString();

                    if (!productPartsInColl.ContainsKey(productPartName))
                    {
                        productPartsInColl.Add(productPartName, null);
                        productParts.Add(productPartName);
                    }

                    if (!searchCriteriasInColl.ContainsKey(categoryName))
                    {
                        searchCriteriasInColl.Add(categoryName, null);
                        searchCriterias.Add(categoryName);
                    }

                    columnName = string.Format("{0}_{1}", entryInfo.Key, entryInfo.Value);
                    // Article_ID is never added as a column, because the ArticleNodeId column
                    // already identifies the row.
                    if (string.Compare(columnName, "Article_ID", true) != 0 && !table.Columns.Contains(columnName))
                    {
                        table.Columns.Add(columnName);
                    }
                }

                // LDC, DescriptionId and Picture are always let through the category filter, so
                // the fixed Article_LDC, Article_DescriptionId and Article_Picture columns get
                // filled even when the caller does not ask for them.
                var schemeCategoryName = SearchCategories.LDC.ToString();
                if (!searchCriteriasInColl.ContainsKey(schemeCategoryName))
                {
                    searchCriteriasInColl.Add(schemeCategoryName, null);
                    searchCriterias.Add(schemeCategoryName);
                }

                schemeCategoryName = SearchCategories.DescriptionId.ToString();
                if (!searchCriteriasInColl.ContainsKey(schemeCategoryName))
                {
                    searchCriteriasInColl.Add(schemeCategoryName, null);
                    searchCriterias.Add(SearchCategories.DescriptionId.ToString());
                }

                schemeCategoryName = SearchCategories.Picture.ToString();
                if (!searchCriteriasInColl.ContainsKey(schemeCategoryName))
                {
                    searchCriteriasInColl.Add(schemeCategoryName, null);
                    searchCriterias.Add(SearchCategories.Picture.ToString());
                }

                // The search table can still be null when neither the XML copy nor the database
                // load produced it.
                if (_table == null)
                {
                    return QueryResult.fail;
                }

                Dictionary<int, DataRow> newIdRows = new Dictionary<int, DataRow>();

                foreach (DataRow infoRow in _table.Rows)
                {
                    if (productPartsInColl.ContainsKey(infoRow["ProductPart"].ToString())
                        && searchCriteriasInColl.ContainsKey(infoRow["Category"].ToString()))
                    {
                        var newArticleId = (int)infoRow["ArticleNodeId"];

                        // Rows are skipped when a filter list is given and the article is not in
                        // it. An empty filter list therefore gives an empty table, while null
                        // means all articles.
                        if (!useAllArticles && (articleIdList.BinarySearch(newArticleId) < 0))
                        {
                            continue;
                        }

                        DataRow newRow;
                        // There is one output row per article. Every search-table row for that
                        // article fills one column of it.
                        if (newIdRows.ContainsKey(newArticleId))
                        {
                            newRow = newIdRows[newArticleId];
                        }
                        else
                        {
                            newRow = table.NewRow();
                            if (table.Columns.Contains("ArticleNodeId"))
                            {
                                newRow["ArticleNodeId"] = newArticleId;
                            }
                            table.Rows.Add(newRow);
                            newIdRows.Add(newArticleId, newRow);
                        }

                        columnName = string.Format("{0}_{1}", infoRow["ProductPart"], infoRow["Category"]);

                        if (table.Columns.Contains(columnName))
                        {
                            if (!string.IsNullOrEmpty(infoRow["Value"].ToString()))
                            {
                                // A second, different value for a multi-value column is appended
                                // with its delimiter, for example "A" then "B" with ";" gives
                                // "A;B". This happens only while CanBePrinted allows it. Otherwise
                                // the newer value replaces the older one.
                                if ((newRow[columnName] is string) && !string.IsNullOrEmpty(newRow[columnName] as string) && !string.Equals(newRow[columnName] as string, infoRow["Value"] as string) && multi.ContainsKey(columnName) && multi[columnName].CanBePrinted)
                                {
                                    multi[columnName].PrintedItems++;

                                    newRow[columnName] = string.Format("{0}{1}{2}", newRow[columnName], multi[columnName].Delimiter, infoRow["Value"]);
                                }
                                else
                                {
                                    newRow[columnName] = infoRow["Value"];
                                }
                            }
                            else if (infoRow["NumericValue"] != DBNull.Value)
                            {
                                newRow[columnName] = infoRow["NumericValue"];
                            }
                            else
                            {
                                newRow[columnName] = infoRow["Id"];
                            }
                        }
                    }
                }
            }

            return queryResult;
        }

        /// <summary>
        /// Returns the information table.
        /// </summary>
        /// <param name="filteredArticleIds">The articleids to use</param>
        /// <param name="langId">The language id of the informations.</param>
        /// <param name="table">Table wich contains the informations in the given language that are indicated by the articles.</param>
        /// <returns>A queryResult to indicate how the process was successfull</returns>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds,
            bool overrideExisting, List<KeyValuePair<ProductParts, SearchCategories>> infoList, string orderBy)
        {
            var resultArticleInfo = GetArticleInfoTable(langId, out table, filteredArticleIds, overrideExisting, infoList);

            // Sorting runs even when the query did not succeed, and table may then be null.
            DataTableSorter.Sort(ref table, orderBy, false);

            return resultArticleInfo;
        }

        public QueryResult GetSearchTableFromDb(int langId, out DataTable table)
        {
            QueryResult queryResult = QueryResult.notActivated;
            // This overload never reads the XML copy; it always goes to the database. When the
            // cache is current, the result stays notActivated even though a copy is returned.
            if ((_table == null) || (LangId != langId))
            {
                queryResult = PreFilterDbTable(langId);
            }
            // A copy is returned so callers cannot change the cached table. If the load left
            // _table null, table is null and the load result is returned.
            table = _table?.Copy();
            return queryResult;
        }

        public DataTable GetSearchTableFromDb(int langId)
        {
            if ((_table == null) || (LangId != langId))
            {
                if (!ReadLanguageDependendXmlTable(langId))
                {
                    PreFilterDbTable(langId);
                }
            }

            // LangId is set even if loading failed, so a later call with the same language will
            // not retry the load.
            LangId = langId;

            // This returns the shared cached table itself, not a copy.
            return _table;
        }

        /// <summary>
        /// Returns a list of articleIds that are indicated by the the entry.
        /// </summary>
        /// <param name="entry">The search entry to use.</param>
        /// <param name="langId">The language id of the informations.</param>
        public QueryResult GetArticleNodeIdList(int langId, SearchTableEntry entry, out List<int> articleIds)
        {
            articleIds = null;

            if ((_table == null) || (LangId != langId))
            {
                QueryResult queryResult = PreFilterDbTable(langId);
                if (queryResult != QueryResult.ok)
                {
                    return queryResult;
                }
            }

            try
            {
                articleIds = new List<int>();

                if (_table == null)
                {
                    return QueryResult.fail;
                }

                DataRow[] rows;
                if (entry != null)
                {
                    // The entry becomes a DataTable.Select filter and sort expression. A malformed
                    // expression throws, and that is reported as fail with a null list.
                    CreateSearchSortString(entry, out var searchString, out var sortString);
                    rows = _table.Select(searchString, sortString);
                }
                else
                {
                    rows = new DataRow[_table.Rows.Count];
                    _table.Rows.CopyTo(rows, 0);
                }

                // The dictionary keeps one id per article while the rows come back one per
                // criterion. Dictionary key order is not guaranteed to follow the sort.
                Dictionary<int, int> articleIdCollection = new Dictionary<int, int>();
                foreach (DataRow dataRow in rows)
                {
                    int articleId = (int)dataRow["ArticleNodeId"];
                    articleIdCollection[articleId] = articleId;
                }

                articleIds.AddRange(articleIdCollection.Keys);

                return QueryResult.ok;
            }
            catch
            {
                articleIds = null;
                return QueryResult.fail;
            }
        }

        /// <summary>
        /// Returns a list of articleIds that are indicated by the the entry.
        /// </summary>
        /// <param name="langId">The language id of the informations.</param>
        /// <param name="articleIds">The list with the node ids.</param>
        /// <returns>A queryResult to indicate the process was successfull.</returns>
        public QueryResult GetArticleNodeIdList(int langId, out List<int> articleIds)
        {
            return GetArticleNodeIdList(langId, null, out articleIds);
        }

        public List<int> GetUsedLanguageList()
        {
            var result = new List<int>();
            bool inTransaction = _oleDatabaseAccess.State == ConnectionState.Open;

            if (!inTransaction)
            {
                _oleDatabaseAccess.OpenDBConnection();
            }

            try
            {
                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    var langsTable = _oleDatabaseAccess.ExecuteDBQuery(SearchTableManager.SqlCommands.GetUsedLanguages, null, false);
                    foreach (DataRow row in langsTable.Rows)
                    {
                        if (row.ItemArray.Length > 0)
                        {
                            // The ?? never applies to a DBNull column value, so a DBNull makes the
                            // cast throw, and then the whole list becomes null.
                            result.Add((int)(row[0] ?? -1));
                        }
                    }
                }
            }
            catch
            {
                // On any failure the method returns null instead of a partial list, so callers
                // must check for null.
                result = null;
            }
            finally
            {
                if (!inTransaction)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            return result;
        }

    }
}
