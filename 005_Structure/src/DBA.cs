/*
 * Forms the single entry point to a catalogue database: the constructor creates one DBI on the
 * file and registers a factory for each repository, every factory capturing that same DBI, and
 * each public method resolves the matching repository from the locator and forwards its arguments
 * unchanged. Connection, transaction, raw query and cache settings all go through the
 * RepositoryStorage entry, which alone also receives the file path. Overloads without a
 * transaction flag pass _useTransaction, so a DBA built with false makes those calls run without
 * one. The region and country repositories also get that flag at construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure.LumSearchDataAccess;
using Structure.Repositories;

namespace Structure
{
    /// <summary>
    /// Access to one catalogue database. A DBA opens one DBI on its file, registers every
    /// repository with its own RepositoryLocator and hands each call to the repository that does
    /// the work. Calls without a transaction flag use the flag the DBA was made with (true unless
    /// given), the same default the repositories' own overloads use.
    /// </summary>
    public class DBA
    {
        /// <summary>
        /// Cache replacement policies; ArticleCacheStrategy and ItemCacheStrategy set them on the
        /// storage's article and object caches.
        /// </summary>
        public enum CacheStrategy
        {
            LRU,
            LFU,
            FIFO,
            Random,
            WriteOnCreate
        }

        /// <summary>
        /// Outcome of a node check; Success is no flag, every problem found adds its flag.
        /// </summary>
        [Flags]
        public enum NodeResult
        {
            /// <summary>
            /// Flags combine: a node whose id is not unique and whose type does not match yields 2
            /// | 4 = 6. Because Success is 0, HasFlag(Success) is true for every value, so success
            /// has to be tested as equality with Success.
            /// </summary>
            Success = 0,
            NodeNotFound = 1,
            NodeIDNotUnique = 2,
            NodeTypeMismatch = 4,
            NodeTypeNull = 8,
            NodeSubTypeMismatch = 16,
            NodeSubTypeNull = 32,
            ArticleStatusMissing = 64,
            ArticleStatusNull = 128,
            NodeMarkedDeleted = 256
        }

        /// <summary>
        /// The oldest DBStructure (kept in _DatabaseStatus) this version reads.
        /// </summary>
        private const string m_MinRequiredDBStructure = "3.10.3.0";

        /// <summary>
        /// One DBI serves every repository; each factory below captures this same instance.
        /// </summary>
        private readonly DBI.DBI _dbi;
        private readonly RepositoryLocator _locator;
        /// <summary>
        /// The flag every overload without its own transaction parameter passes on.
        /// </summary>
        private readonly bool _useTransaction;
        /// <summary>
        /// Created on first use of LumsearchDataAccess and kept afterwards.
        /// </summary>
        private LumsearchAttributeDataAccess _lumsearchDataAccess;

        /// <summary>
        /// A DBA built from a path alone uses transactions by default.
        /// </summary>
        public DBA(string path) : this(path, true)
        {
        }

        public DBA(string path, bool useTransaction)
        {
            PathToDatabaseFile = path;
            _useTransaction = useTransaction;
            _dbi = new DBI.DBI(path);
            _locator = new RepositoryLocator();
            // Each Register call hands over a factory delegate, not a built repository;
            // RepositoryStorage is the only one given the file path, and it backs the connection,
            // transaction, query and cache members.
            _locator.Register(() => new RepositoryStorage(_dbi, path));
            _locator.Register(() => new AccessoryRepository(_dbi));
            _locator.Register(() => new ArticleRepository(_dbi));
            _locator.Register(() => new AttributeRepository(_dbi));
            // Country and region repositories take the constructor's transaction flag as their own
            // default; the others are built from the DBI alone.
            _locator.Register(() => new CountryRepository(_dbi, useTransaction));
            _locator.Register(() => new DatabaseLabelRepository(_dbi));
            _locator.Register(() => new DatabaseRepository(_dbi));
            _locator.Register(() => new DesignCategoryRepository(_dbi));
            _locator.Register(() => new FileRepository(_dbi));
            _locator.Register(() => new FilterRepository(_dbi));
            _locator.Register(() => new GeometryRepository(_dbi));
            _locator.Register(() => new GroupRepository(_dbi));
            _locator.Register(() => new HierarchyRepository(_dbi));
            _locator.Register(() => new LampRepository(_dbi));
            _locator.Register(() => new LumSearchRepository(_dbi));
            _locator.Register(() => new ManufacturerInfoRepository(_dbi));
            _locator.Register(() => new ModuleRepository(_dbi));
            _locator.Register(() => new MountingRepository(_dbi));
            _locator.Register(() => new PhotometryRepository(_dbi));
            _locator.Register(() => new RegionRepository(_dbi, useTransaction));
            _locator.Register(() => new SpectrumRepository(_dbi));
            _locator.Register(() => new StructureRepository(_dbi));
            _locator.Register(() => new TemplateRepository(_dbi));
        }

        /// <summary>
        /// Raised when a save fails and is rolled back.
        /// </summary>
        public event EventHandler<DBAEventArgs> OperationFailed
        {
            // The event has no backing field of its own: handlers are attached to and removed from
            // the storage's event, so they fire for the failures the storage reports.
            add { Storage.OperationFailed += value; }
            remove { Storage.OperationFailed -= value; }
        }

        #region Connection and settings

        /// <summary>
        /// Static, so the database type comes from DataRepository and not from this instance's
        /// file.
        /// </summary>
        public static StructureEnums.DatabaseTypes DBMSType => DataRepository.DBMSType;

        public static string MinRequiredDBStructure
        {
            get { return m_MinRequiredDBStructure; }
        }

        /// <summary>
        /// The file content cache is shared by every DBA, so its limit is too.
        /// </summary>
        public static long FileCacheLimit
        {
            // Reads and writes the static RepositoryStorage.FileCacheLimit directly; no instance
            // is needed.
            get { return RepositoryStorage.FileCacheLimit; }
            set { RepositoryStorage.FileCacheLimit = value; }
        }

        public string PathToDatabaseFile { get; }

        /// <summary>
        /// Reflects the connection state of the DBI shared with the repositories.
        /// </summary>
        public ConnectionState State => _dbi.State;

        public OleDatabaseReference OleDbConnection => Storage.OleDbConnection;

        public LumsearchAttributeDataAccess LumsearchDataAccess
        {
            // The null-coalescing assignment builds the access object once, handing it this DBA,
            // and returns the stored one on later calls.
            get { return _lumsearchDataAccess ?? (_lumsearchDataAccess = new LumsearchAttributeDataAccess(this)); }
        }

        public bool UseCatalogueCache
        {
            // These cache members forward to the storage's article and object caches; strategy and
            // limit are set per cache.
            get { return Storage.UseCatalogueCache; }
            set { Storage.UseCatalogueCache = value; }
        }

        public CacheStrategy ArticleCacheStrategy
        {
            get { return Storage.ArticleCache.CacheStrategy; }
            set { Storage.ArticleCache.CacheStrategy = value; }
        }

        public CacheStrategy ItemCacheStrategy
        {
            get { return Storage.ObjectCache.CacheStrategy; }
            set { Storage.ObjectCache.CacheStrategy = value; }
        }

        public long ArticleCacheLimit
        {
            get { return Storage.ArticleCache.Limit; }
            set { Storage.ArticleCache.Limit = value; }
        }

        public long ItemCacheLimit
        {
            get { return Storage.ObjectCache.Limit; }
            set { Storage.ObjectCache.Limit = value; }
        }

        /// <summary>
        /// Calls Resolve on each access; every connection, transaction and cache member goes
        /// through it.
        /// </summary>
        private RepositoryStorage Storage => _locator.Resolve<RepositoryStorage>();

        public void OpenDBConnection()
        {
            // Opening and closing go to the storage, not straight to the DBI.
            Storage.OpenDBConnection();
        }

        public void CloseDBConnection()
        {
            Storage.CloseDBConnection();
        }

        public void BeginTransaction()
        {
            // Begin, End and RollBack are forwarded as is, with no check here on whether a
            // transaction is open.
            Storage.BeginTransaction();
        }

        public void EndTransaction()
        {
            Storage.EndTransaction();
        }

        public void RollBackTransaction()
        {
            Storage.RollBackTransaction();
        }

        public DataTable ExecuteDBQuery(string sqlQuery)
        {
            // The shorter overloads pass null parameters and the DBA's default flag; every query
            // overload ends in the three-argument form.
            return ExecuteDBQuery(sqlQuery, null, _useTransaction);
        }

        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters)
        {
            return ExecuteDBQuery(sqlQuery, parameters, _useTransaction);
        }

        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            return Storage.ExecuteDBQuery(sqlQuery, parameters, transaction);
        }

        public int ExecuteDBNonQuery(string sqlQuery)
        {
            return ExecuteDBNonQuery(sqlQuery, null, _useTransaction);
        }

        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters)
        {
            return ExecuteDBNonQuery(sqlQuery, parameters, _useTransaction);
        }

        /// <summary>
        /// All non-query overloads return what the storage returns, unchanged.
        /// </summary>
        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            return Storage.ExecuteDBNonQuery(sqlQuery, parameters, transaction);
        }

        #endregion

        #region Database

        public string GetDatabaseStatus(string property, bool transaction)
        {
            // Reads a named status value, for example the DBStructure whose oldest readable
            // version MinRequiredDBStructure holds.
            return _locator.Resolve<DatabaseRepository>().GetDatabaseStatus(property, transaction);
        }

        public void SetDataBaseStatus(string property, string value, bool transaction)
        {
            _locator.Resolve<DatabaseRepository>().SetDataBaseStatus(property, value, transaction);
        }

        /// <summary>
        /// The first label of the database, or null if it has none.
        /// </summary>
        public DatabaseLabel GetDatabaseLabel(bool transaction)
        {
            // Only the first label in the repository's order is kept; any further labels are
            // ignored.
            return _locator.Resolve<DatabaseLabelRepository>().GetAll(transaction).FirstOrDefault();
        }

        public void AddLoggingInformation(StructureEnums.LoggingEvent logEvent, string toolVersion, string manufacturer, string description, bool transaction)
        {
            _locator.Resolve<StructureRepository>().AddLoggingInformation(logEvent, toolVersion, manufacturer, description, transaction);
        }

        public bool ImportEnums()
        {
            return _locator.Resolve<StructureRepository>().ImportEnums();
        }

        #endregion

        #region Nodes and links

        public int CreateNewNode(int nodeTypeID, int nodeSubTypeID, string label, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().CreateNewNode(nodeTypeID, nodeSubTypeID, label, transaction);
        }

        public int GetNextFreeID(string table)
        {
            // Three overloads: the default flag, an explicit flag, and an explicit id column with
            // the flag.
            return GetNextFreeID(table, _useTransaction);
        }

        public int GetNextFreeID(string table, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().GetNextFreeId(table, transaction);
        }

        public int GetNextFreeID(string table, string idField, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().GetNextFreeId(table, idField, transaction);
        }

        public int GetNodeSubTypeID(int nodeID)
        {
            // No transaction overload exists here; the default flag is always used.
            return _locator.Resolve<StructureRepository>().GetNodeSubTypeId(nodeID, _useTransaction);
        }

        public int GetNoNodesByType(StructureEnums.NodeTypes nodeType, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().GetNoNodesByType(nodeType, transaction);
        }

        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId, StructureEnums.TableNames childTable)
        {
            // The first two link overloads forward no flag, so the repository overload picks it;
            // only the last forwards the caller's flag.
            _locator.Resolve<StructureRepository>().CreateLink(parentId, parentTable, childId, childTable);
        }

        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId, StructureEnums.TableNames childTable, int sortNo)
        {
            // sortNo is handed on as given; the shorter overload leaves ordering to the
            // repository.
            _locator.Resolve<StructureRepository>().CreateLink(parentId, parentTable, childId, childTable, sortNo);
        }

        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId, StructureEnums.TableNames childTable, int sortNo, bool transaction)
        {
            _locator.Resolve<StructureRepository>().CreateLink(parentId, parentTable, childId, childTable, sortNo, transaction);
        }

        public void DeleteLink(int parentID, int childID, StructureEnums.TableNames childTableNameID, bool transaction)
        {
            // This DeleteLink names only the child table; the next overload names both tables.
            _locator.Resolve<StructureRepository>().DeleteLink(parentID, childID, childTableNameID, transaction);
        }

        public void DeleteLink(int parentID, StructureEnums.TableNames parentTable, int childID, StructureEnums.TableNames childTable, bool transaction)
        {
            _locator.Resolve<StructureRepository>().DeleteLink(parentID, parentTable, childID, childTable, transaction);
        }

        public void DeleteLinks(int parentId, bool transaction)
        {
            // Removes the links of one parent in a single call, instead of one DeleteLink per
            // child.
            _locator.Resolve<StructureRepository>().DeleteLinks(parentId, transaction);
        }

        public List<Node> GetSubNodes(int parentNodeId)
        {
            // Sub node and top node lookups come in a default-flag form and an explicit-flag form.
            return GetSubNodes(parentNodeId, _useTransaction);
        }

        public List<Node> GetSubNodes(int parentNodeId, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().GetSubNodes(parentNodeId, transaction);
        }

        public List<Node> GetTopNodes(int nodeId)
        {
            return GetTopNodes(nodeId, _useTransaction);
        }

        public List<Node> GetTopNodes(int nodeId, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().GetTopNodes(nodeId, transaction);
        }

        /// <summary>
        /// Parent nodes of any type and subtype.
        /// </summary>
        public List<Node> GetParentNodes(int childNodeId)
        {
            return GetParentNodes(childNodeId, _useTransaction);
        }

        public List<Node> GetParentNodes(int childNodeId, bool transaction)
        {
            // -1 for both node type and subtype is the wildcard value the repository receives.
            return _locator.Resolve<StructureRepository>().GetParentNodes(childNodeId, -1, -1, transaction);
        }

        /// <summary>
        /// Parent nodes of the given type, of any subtype.
        /// </summary>
        public List<Node> GetParentNodes(int childNodeId, int nodeType)
        {
            // Only the subtype is left at -1 here; no overload of this filtered form takes a flag,
            // so the default is used.
            return _locator.Resolve<StructureRepository>().GetParentNodes(childNodeId, nodeType, -1, _useTransaction);
        }

        public List<Node> GetParentNodes(int childNodeId, StructureEnums.NodeTypes nodeType)
        {
            // The enum is cast to its int value and passed to the filtered overload.
            return GetParentNodes(childNodeId, (int)nodeType);
        }

        #endregion

        #region Informations

        public bool SaveInformation(Information info, bool transaction)
        {
            // Information saves return the repository's bool result.
            return _locator.Resolve<StructureRepository>().SaveInformation(info, transaction);
        }

        public LanguageDependentInformation GetLanguageDependentInformation(int ldiID, int langID, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().GetLanguageDependentInformation(ldiID, langID, transaction);
        }

        public bool SaveLanguageDependentInformation(LanguageDependentInformation info)
        {
            // SaveLanguageDependentInformation takes no transaction flag at all, not even the
            // default one.
            return _locator.Resolve<StructureRepository>().SaveLanguageDependentInformation(info);
        }

        public bool UpdateLanguageDependentInfo(LanguageDependentInformation langDepInfo, bool transaction)
        {
            return _locator.Resolve<StructureRepository>().UpdateLanguageDependentInfo(langDepInfo, transaction);
        }

        #endregion

        #region Articles

        public DataTable GetLuminaireTable()
        {
            // Uses the default flag; the status-filtered variant below takes it from its up
            // parameter.
            return _locator.Resolve<ArticleRepository>().GetLuminaireTable(_useTransaction);
        }

        /// <param name="articleStatus">Luminaires with this status are left out.</param>
        /// <param name="up">The transaction flag.</param>
        public DataTable GetLuminaireTableWithoutStatus(StructureEnums.ArticleStatus articleStatus, bool up)
        {
            return _locator.Resolve<ArticleRepository>().GetLuminaireTableWithoutStatus(articleStatus, up);
        }

        public Article GetLuminaireUsingFileCache(int nodeID, int langID)
        {
            // The file-cache readers take only the node id and language; no transaction flag is
            // passed.
            return _locator.Resolve<ArticleRepository>().GetLuminaireUsingFileCache(nodeID, langID);
        }

        public Article GetIncompleteLuminaire(int nodeID, int langID)
        {
            return _locator.Resolve<ArticleRepository>().GetIncompleteLuminaire(nodeID, langID);
        }

        public int SaveSimpleLuminaire(Article luminaire, bool newNode)
        {
            // newNode is passed straight through; the example saves new luminaires with true and
            // uses the returned int as the node id.
            return _locator.Resolve<ArticleRepository>().SaveSimpleLuminaire(luminaire, newNode);
        }

        public StructureEnums.LoggingEvent SetMissingArticleUpdateGuids(out string exceptionMessage)
        {
            // The repository reports its result as a logging event and hands exception text back
            // through exceptionMessage.
            return _locator.Resolve<ArticleRepository>().SetMissingArticleUpdateGuids(out exceptionMessage);
        }

        public int SaveGeometryCombiOptional(GeometryCombiOptional geoCombiOpt, bool transaction)
        {
            // Optional geometry combinations are saved by the geometry repository, not the article
            // one.
            return _locator.Resolve<GeometryRepository>().SaveGeometryCombiOptional(geoCombiOpt, transaction);
        }

        public Equipment GetEquipmentGeometry(int nodeID, int langID, bool transaction)
        {
            return _locator.Resolve<GeometryRepository>().GetEquipmentGeometry(nodeID, langID, transaction);
        }

        public string GetMountingTypeName(int mountingType, int dialDefined, int langID)
        {
            // Mounting type names are looked up with the default flag.
            return _locator.Resolve<MountingRepository>().GetMountingTypeName(mountingType, dialDefined, langID, _useTransaction);
        }

        #endregion

        #region Lamps

        public int SaveLamp(LampGeometry lamp, bool newNode)
        {
            // Lamps are saved through the lamp repository; newNode is forwarded as given.
            return _locator.Resolve<LampRepository>().SaveLamp(lamp, newNode);
        }

        public bool DeleteLamp(int nodeID, bool removeLinks, bool transaction)
        {
            // removeLinks is forwarded unchanged; this method does nothing to links itself.
            return _locator.Resolve<LampRepository>().DeleteLamp(nodeID, removeLinks, transaction);
        }

        public LampGeometry GetLampUsingFileCache(int nodeID, int langID)
        {
            // Default-flag form of the cached lamp read.
            return GetLampUsingFileCache(nodeID, langID, _useTransaction);
        }

        public LampGeometry GetLampUsingFileCache(int nodeID, int langID, bool transaction)
        {
            return _locator.Resolve<LampRepository>().GetLampUsingFileCache(nodeID, langID, transaction);
        }

        public IList<LampGeometry> GetEquipmentLamps(int equipmentId, bool transaction)
        {
            return _locator.Resolve<LampRepository>().GetEquipmentLamps(equipmentId, transaction);
        }

        public DataTable GetLampList(int langID, bool transaction, bool includeFakeLamps)
        {
            // includeFakeLamps false, as in the example, keeps fake lamps out of the table.
            return _locator.Resolve<LampRepository>().GetLampList(langID, transaction, includeFakeLamps);
        }

        public List<LanguageDependentInformation> GetLampTypeList(int langID, bool transaction)
        {
            return _locator.Resolve<LampRepository>().GetLampTypeList(langID, transaction);
        }

        public List<int> SearchLampNodes(int nodeID, bool transaction)
        {
            // Returns the lamp node ids the repository finds for the given node.
            return _locator.Resolve<LampRepository>().SearchLampNodes(nodeID, transaction);
        }

        #endregion

        #region Manufacturer info

        public int SaveManufacturerInformation(ManufacturerInfo manufInfo, bool transaction)
        {
            // The manufacturer calls take the caller's flag; there is no default-flag overload.
            return _locator.Resolve<ManufacturerInfoRepository>().SaveManufacturerInformation(manufInfo, transaction);
        }

        public List<ManufacturerInfo> GetManufacturerInfoList(bool transaction)
        {
            return _locator.Resolve<ManufacturerInfoRepository>().GetManufacturerInfoList(transaction);
        }

        #endregion

        #region Files

        public File GetFile(int fileNodeID, bool transaction)
        {
            // Two file readers: one leaves cache use to the repository, the other lets the caller
            // choose with usingCache.
            return _locator.Resolve<FileRepository>().GetFile(fileNodeID, transaction);
        }

        public File GetFile(int fileNodeID, bool usingCache, bool transaction)
        {
            return _locator.Resolve<FileRepository>().GetFile(fileNodeID, usingCache, transaction);
        }

        public int SaveFile(File file, bool transaction)
        {
            return _locator.Resolve<FileRepository>().SaveFile(file, transaction);
        }

        public int SaveFileWithoutNode(File file, bool update, bool transaction)
        {
            // Both save methods return the repository's int result; SaveFileWithoutNode also
            // forwards the update flag.
            return _locator.Resolve<FileRepository>().SaveFileWithoutNode(file, update, transaction);
        }

        public byte[] GetFileContentUsingFileCache(int fileContentID, bool transaction)
        {
            // Takes a file content id, not the file node id that GetFile takes.
            return _locator.Resolve<FileRepository>().GetFileContentUsingFileCache(fileContentID, transaction);
        }

        public List<Item> GetLDCItems(bool transaction)
        {
            return _locator.Resolve<FileRepository>().GetLDCItems(transaction);
        }

        #endregion

        #region Design categories

        public DesignCategory GetDesignCategory(int nodeID, int langID, bool transaction)
        {
            // Design category reads pass node, language and the caller's flag straight through.
            return _locator.Resolve<DesignCategoryRepository>().GetDesignCategory(nodeID, langID, transaction);
        }

        public List<DesignCategory> GetDesignCategoryList(int nodeID, int langID, bool transaction)
        {
            return _locator.Resolve<DesignCategoryRepository>().GetDesignCategoryList(nodeID, langID, transaction);
        }

        public bool GetSearchCriterion(string criterionName, string criterionValue, int langId, bool transaction, out DesignCategory category)
        {
            // The bool result and the out category both come from the repository unchanged.
            return _locator.Resolve<DesignCategoryRepository>().GetSearchCriterion(criterionName, criterionValue, langId, transaction, out category);
        }

        #endregion

        #region Accessories

        /// <summary>
        /// The accessory combinations of the luminaire.
        /// </summary>
        public List<int> GetAccessoryCombinationsFromSelectedLuminaire(int articleNodeId)
        {
            // The accessory calls take no flag and always use the DBA default.
            return _locator.Resolve<AccessoryRepository>().GetAccessoryCombinationsFromSelectedLuminaire(articleNodeId, _useTransaction);
        }

        /// <summary>
        /// The accessories of the combination, in their saved order.
        /// </summary>
        public List<Accessory> GetAccessoriesFromAccessoryCombination(int combiId)
        {
            // The repository is resolved once and used for the id list and for one GetAccessory
            // call per id; Select keeps the saved order, so a combination of three accessories
            // costs one list read plus three single reads, and an empty combination gives an empty
            // list.
            AccessoryRepository accessoryRepository = _locator.Resolve<AccessoryRepository>();
            return accessoryRepository.GetAccessoriesFromCombination(combiId, _useTransaction)
                .Select(accessoryNodeId => accessoryRepository.GetAccessory(accessoryNodeId, _useTransaction)).ToList();
        }

        /// <summary>
        /// The modification node the luminaire has for the accessory combination, or -1.
        /// </summary>
        public int GetModificationNodeId(int articleNodeId, int combiId)
        {
            return _locator.Resolve<AccessoryRepository>().GetModificationNodeIdForLuminaire(articleNodeId, combiId, _useTransaction);
        }

        public Modification GetModification(int nodeId)
        {
            // Modification reads also use the default flag.
            return _locator.Resolve<AccessoryRepository>().GetModification(nodeId, _useTransaction);
        }

        public ModificationCombi GetModificationCombi(int nodeId)
        {
            return _locator.Resolve<AccessoryRepository>().GetModificationCombi(nodeId, _useTransaction);
        }

        #endregion

        #region Regions and countries

        public IEnumerable<Region> GetAllRegions(bool transaction)
        {
            // All regions versus only the templates among them; both take the caller's flag.
            return _locator.Resolve<RegionRepository>().GetAll(transaction);
        }

        public IEnumerable<Region> GetTemplateRegions(bool transaction)
        {
            return _locator.Resolve<RegionRepository>().GetTemplates(transaction);
        }

        /// <summary>
        /// Inserts a region with ID -1, updates any other.
        /// </summary>
        public int SaveRegion(Region region, bool transaction)
        {
            return _locator.Resolve<RegionRepository>().Upsert(region, transaction);
        }

        /// <summary>
        /// Stores a copy of every region template of this database as a default region, with the
        /// template's texts and countries.
        /// </summary>
        public void CopyRegionsFromTemplate(bool transaction)
        {
            RegionRepository regionRepository = _locator.Resolve<RegionRepository>();
            // ToList reads every template before the loop inserts, so no insert runs while the
            // template enumeration is still open.
            foreach (Region region in regionRepository.GetTemplates(transaction).ToList())
            {
                // ID -1 marks the copy as new and the node type turns it into a default region;
                // the objects read above are modified directly, not copied.
                region.ID = -1;
                region.NodeType = (int)StructureEnums.NodeTypes.DefaultRegion;
                regionRepository.Insert(region, transaction);
            }
        }

        public IEnumerable<Country> GetAllCountries(bool transaction)
        {
            // Country reads and saves go through the country repository built with the
            // constructor's flag.
            return _locator.Resolve<CountryRepository>().GetAll(transaction);
        }

        /// <summary>
        /// Inserts a country with ID -1, updates any other.
        /// </summary>
        public int SaveCountry(Country country, bool transaction)
        {
            return _locator.Resolve<CountryRepository>().Upsert(country, transaction);
        }

        #endregion
    }
}
