/*
 * Reads and writes article (luminaire) records in an OLE DB database built from Node rows linked
 * to Article, _ArticleStatus, Information and language-dependent text rows. Lookup methods run
 * parameterized queries through the inherited ExecuteDBQuery and turn the first row or all rows
 * into IDs, Item lists or DataTables; the status queries filter ArticleStatusID bit masks in
 * memory after the query. SaveSimpleLuminaire writes most of an Article graph inside one
 * BeginTransaction/EndTransaction pair, hands other tables to repositories taken from Locator, and
 * rolls back and rethrows on any exception. GetSimpleLuminaire and GetLdcInformation rebuild an
 * Article and its geometry parent links; several wrappers set RepositoryStorage flags around
 * GetSimpleLuminaire and clear them in finally blocks. RepositoryStorage.TempIdTable is state
 * shared with the geometry code: it is emptied at the start of a save and of an uncached load,
 * then read to wire geometry parents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;
using System.Diagnostics;
using System.Text;
using System.Data.OleDb;
using Globalization = System.Globalization;
using OleDatabaseCommandParameterCollection = Dial.Data.OleDatabases.OleDatabaseCommandParameterCollection<Dial.Data.OleDatabases.OleDatabaseCommandParameter>;

namespace Structure.Repositories
{
    /// <summary>
    /// Repository for handling Articles.
    /// </summary>
    class ArticleRepository : DataRepository
    {
        /// <summary>
        /// Represents an Article Login Constructor.
        /// </summary>
        /// <param name="dbi">The given dbi.</param>
        public ArticleRepository(DBI.DBI dbi) : base(dbi) { }

        /// <summary>
        /// Returns true, if no luminaire/object with the given identifier exists.
        /// </summary>
        /// <param name="identifier"><see cref="Article"/>'s identifier.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public bool CheckIdentifier(string identifier, bool transaction)
        {
            // The parameter name "Identifier" pairs with the [Identifier:] marker in the query
            // text, so the identifier is bound as a wide-character parameter and is not spliced
            // into the SQL string.
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("Identifier", OleDbType.VarWChar, identifier)
            };
            // Any matching row, however many, makes the result false, so the method answers
            // whether the identifier is still free. For example, a database that already holds the
            // identifier gives false, and an empty Article table gives true.
            return (ExecuteDBQuery("SELECT Article.InternalIdentifier FROM Article WHERE Article.InternalIdentifier=[Identifier:]", queryParams, transaction).Rows.Count > 0) ? false : true;
        }

        /// <summary>
        /// Returns the Article ID of a given Article Identifier.
        /// Will return -1 if there is no such Article.
        /// </summary>
        /// <param name="identifier"><see cref="Article"/>'s identifier.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public int GetArticleIDByIdentifier(string identifier, bool transaction)
        {
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("Identifier", OleDbType.VarWChar, identifier)
            };
            // Same lookup as CheckIdentifier, but it selects Article.ID so the caller gets the
            // row's key instead of a yes/no answer.
            DataTable tableResult = ExecuteDBQuery("SELECT Article.ID FROM Article WHERE Article.InternalIdentifier=[Identifier:]", queryParams, transaction);
            if (tableResult.Rows.Count > 0)
            {
                // If several Article rows share the identifier, the ID of whichever row the
                // database returns first is used.
                return Convert.ToInt32(tableResult.Rows[0]["ID"]);
            }
            else
            {
                // -1 is the not-found value, as in GetLuminaireInfoID and GetGUIShapeID;
                // GetArticleInfoId and GetArticleNodeId return 0 instead.
                return -1;
            }
        }

        /// <summary>
        /// Returns the descriptive name for all luminaires.
        /// </summary>
        /// <param name="langID">ID of the language used for multilingual descriptive luminiare name. Currently only 0 for English is supported.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public List<Item> GetArticleDescriptionList(int langID, bool transaction)
        {
            List<Item> items = new List<Item>();
            // Only langID comes from the caller. The description info type is fixed at 2, and
            // Link.ChildTableNameID and Node.NodeTypeID are both fixed at 0.
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID),
                new OleDatabaseCommandParameter("LangDepInfoType", OleDbType.Integer, 2),
                new OleDatabaseCommandParameter("TableName", OleDbType.Integer, 0),
                new OleDatabaseCommandParameter("NodeType", OleDbType.Integer, 0)
            };
            
            // Joins each node's language-dependent text (through LanguageDependentInfoLink) with
            // the Article row reached through Link and with the node's _ArticleStatus row. Because
            // _ArticleStatus is inner-joined, nodes without a status row never appear in this
            // list.
            DataTable tblLuminaireDatabase = ExecuteDBQuery("SELECT LanguageDependentInfo.Content, Article.InternalIdentifier, [_ArticleStatus].ArticleStatusID\r\n" +
            "            FROM _ArticleStatus INNER JOIN ((Link INNER JOIN ((LanguageDependentInfoLink INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) ON Link.ParentID = Node.ID) INNER JOIN Article ON Link.ChildID = Article.ID) ON [_ArticleStatus].ArticleID = Node.ID\r\n" +
            "            WHERE LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoType:] AND Link.ChildTableNameID=[TableName:] AND Node.NodeTypeID=[NodeType:]", queryParams, transaction);

            int rowCount = tblLuminaireDatabase.Rows.Count;
            for (int currentRow = 0; currentRow < rowCount; currentRow++)
            {
                // Keeps a row when its status is null or when bit value 16 is clear. Example:
                // status 18 gives 18 & 16 = 16, so the row is skipped; status 2 gives 2 & 16 = 0,
                // so the row is kept.
                if (!(tblLuminaireDatabase.Rows[currentRow]["ArticleStatusID"] != DBNull.Value
                    && ((Convert.ToUInt64(tblLuminaireDatabase.Rows[currentRow]["ArticleStatusID"]) & 16) == 16)))
                {
                    // The Item id is the row position in the query result, not a database ID, and
                    // skipped rows leave gaps. If row 1 of rows 0..2 is filtered out, the items
                    // get ids 0 and 2.
                    int id = currentRow;
                    // Both casts are direct string casts, so a null InternalIdentifier or Content
                    // in the database throws InvalidCastException instead of yielding an empty
                    // string.
                    string identifier = (string)tblLuminaireDatabase.Rows[currentRow]["InternalIdentifier"];
                    string simpleDescription = (string)tblLuminaireDatabase.Rows[currentRow]["Content"];
                    items.Add(new Item(id, identifier, simpleDescription));
                }
            }

            return items;
        }

        /// <summary>
        /// Returns the article info ID of a luminaire with given mounting type, lum distribution type and GUI shape.
        /// </summary>
        /// <param name="mountingTypeId">The Id of the mounting type.</param>
        /// <param name="shape3dId">The Id of the 3d shape.</param>
        /// <param name="lumDistTypeId">The Id of the lumdistribution type.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public int GetLuminaireInfoID(int mountingTypeId, int shape3dId, int lumDistTypeId, bool transaction)
        {
            // Starts at -1 so that -1 is returned when no LuminaireTypeInformation row matches all
            // three IDs together.
            int luminaireInfoID = -1;
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("MountingTypeID", OleDbType.Integer, mountingTypeId),
                new OleDatabaseCommandParameter("LumDistTypeID", OleDbType.Integer, lumDistTypeId),
                new OleDatabaseCommandParameter("Shape3DID", OleDbType.Integer, shape3dId)
            };
            DataTable tblLuminaireTypeInformation = ExecuteDBQuery("SELECT ID FROM LuminaireTypeInformation \r\n" +
            "            WHERE MountingType=[MountingTypeID:] AND LumDistType=[LumDistTypeID:] AND Shape3D=[Shape3DID:]", queryParams, transaction);

            if (tblLuminaireTypeInformation.Rows.Count > 0)
            {
                // When several rows share the same mounting, distribution and shape combination,
                // only the first returned row's ID is used.
                luminaireInfoID = Convert.ToInt32(tblLuminaireTypeInformation.Rows[0]["ID"]);
            }
            return luminaireInfoID;
        }

        /// <summary>
        /// Gets all Luminaires in simple form.
        /// </summary>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public System.Data.DataTable GetLuminaireTable(bool transaction)
        {
            // LangDepInfoTypeID filters the first LanguageDependentInfo alias.
            // LangDepInfoTypeIDNum filters the second alias, LanguageDependentInfoNum, whose
            // Content is returned as ArticleNumber.
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
                new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Name),
                new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Number)
            };
            // The joins are LEFT joins, but the WHERE clause tests columns of both
            // LanguageDependentInfo aliases. A node missing either text row, or having it only in
            // a language other than 0, therefore drops out as it would with an inner join. A node
            // with several matching text rows yields one result row per combination.
            return ExecuteDBQuery("SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.[Content], LanguageDependentInfoNum.[Content] AS ArticleNumber\r\n" +
            "            FROM ((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID\r\n" +
            "            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]", queryParams, transaction);
        }

        /// <summary>
        /// Gets all Luminaires in simple form.
        /// </summary>
        /// <param name="articleNodeIDs">IDs of the requested articles</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public System.Data.DataTable GetLuminaireTable(List<int> articleNodeIDs, bool transaction)
        {
            // An empty list would produce "IN ( )", which is not valid SQL, so -1 is added. This
            // changes the caller's list itself, not a copy.
            if (articleNodeIDs.Count == 0)
            {
                articleNodeIDs.Add(-1);
            }
            // Builds the IN list by hand. For [5, 7] the builder holds "( 5, 7, ", TrimEnd strips
            // the trailing comma and space to "( 5, 7", and the appended " )" gives "( 5, 7 )".
            // The IDs are integers and are written straight into the SQL text.
            StringBuilder bui = new StringBuilder("( ");
            foreach (var item in articleNodeIDs)
            {
                bui.Append(item + ", ");
            }
            string requestedArticles = bui.ToString();
            requestedArticles = requestedArticles.TrimEnd(new char[] { ',',  ' ' });
            requestedArticles += " )";

            // Same query as the parameterless overload plus a Node.ID IN filter. The three [..:]
            // markers are still bound from parameters; only the ID list is part of the string.
            string queryString = "SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.[Content], LanguageDependentInfoNum.[Content] AS ArticleNumber\r\n" +
            "            FROM ((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID\r\n" +
            "            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:] AND Node.ID IN " + requestedArticles;

            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
                new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Name),
                new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Number)
            };
            return ExecuteDBQuery(queryString, queryParams, transaction);
        }

        /// <summary>
        /// Sets the Article Update guids for all Article nodes which do not have one. Existing Article Update guids will stay untouched.
        /// </summary>
        public StructureEnums.LoggingEvent SetMissingArticleUpdateGuids(out string exceptionMessage)
        {
            // This starting value stays as the result when no article node lacks an update GUID,
            // because the transaction block below is then skipped entirely.
            StructureEnums.LoggingEvent loggingEvent = StructureEnums.LoggingEvent.MissingArticleUpdateGuidUnset;
            exceptionMessage = string.Empty;

            var allArticleNodeIds = this.GetAllArticleIds(true);
            var articleIdsWithUpdateGuid = this.GetArticleIdsWithUpdateGuid(true);
            // Except yields the distinct IDs that are in the first list but not the second. A node
            // linked to several matching Information rows appears more than once in the second
            // list, which does not change the difference.
            var articleNodeIdsWithoutUpdateGuid = allArticleNodeIds.Except(articleIdsWithUpdateGuid).ToList();

            // A transaction is opened only when there is something to write.
            if (articleNodeIdsWithoutUpdateGuid.Any())
            {
                this.BeginTransaction();
                try
                {
                    // AddUpdateGuidsToNodeIds throws on the first failed save. The catch below
                    // then rolls back the transaction instead of committing a partial set.
                    this.AddUpdateGuidsToNodeIds(articleNodeIdsWithoutUpdateGuid, true);
                    this.EndTransaction();
                    loggingEvent = StructureEnums.LoggingEvent.MissingArticleUpdateGuidSet;
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown. The caller learns of the failure only through
                    // the returned event and exceptionMessage.
                    this.RollBackTransaction();
                    exceptionMessage = ex.Message;
                    loggingEvent = StructureEnums.LoggingEvent.MissingArticleUpdateGuidCouldNotBeSet;
                }
            }

            return loggingEvent;
        }

        /// <summary>
        /// Adds update guid information for node ids which does not have update guids yet.
        /// </summary>
        /// <param name="nodeIdsWithoutUpdateGuid">All node ids which does not have update guids.</param>
        /// <param name="useTransaction">Operation within a transaction.</param>
        private void AddUpdateGuidsToNodeIds(IEnumerable<int> nodeIdsWithoutUpdateGuid, bool useTransaction)
        {
            // Resolved before the null check. The loop uses it to create, save and link each
            // Information record.
            var structureRepository = Locator.Resolve<StructureRepository>();

            // A null sequence is a no-op rather than an error.
            if (nodeIdsWithoutUpdateGuid == null)
            {
                return;
            }

            foreach (var nodeId in nodeIdsWithoutUpdateGuid)
            {
                // Each node gets its own newly created Information record; no record is shared
                // between nodes.
                var information = structureRepository.CreateUpdateGuid(useTransaction);

                // add as new information to database
                if (!structureRepository.SaveInformation(information, useTransaction))
                {
                    // Throwing here, rather than returning, lets SetMissingArticleUpdateGuids roll
                    // back its transaction.
                    throw new Exception("Failed to save new UpdateGUID.");
                }

                // The link is created after SaveInformation because it uses information.ID, read
                // after the save. The node is the parent and the Information record is the child.
                structureRepository.CreateLink(nodeId, StructureEnums.TableNames.Node, information.ID, StructureEnums.TableNames.Information);
            }
        }

        /// <summary>
        /// Gets all node ids with update guids.
        /// </summary>
        /// <param name="useTransaction">Operation within a transaction.</param>
        private IEnumerable<int> GetArticleIdsWithUpdateGuid(bool useTransaction)
        {
            var ids = new List<int>();
            // Selects type-0 nodes linked through InformationLink to an Information row of type 25
            // whose defined flag is 1. No parameters are bound, so null is passed for the
            // collection. The using block disposes the DataTable once the IDs are copied out.
            using (DataTable tbl = ExecuteDBQuery("SELECT Node.ID FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID WHERE (((Information.[DialDefined])=1) AND ((Information.[InformationTypeID])=25) AND ((Node.[NodeTypeID])=0));", null, useTransaction))
            {
                foreach (DataRow fileInfo in tbl.Rows)
                {
                    // Column 0 is Node.ID, the only selected column.
                    ids.Add(Convert.ToInt32(fileInfo[0]));
                }
            }

            return ids;
        }

        /// <summary>
        /// Gets all node ids that have an article node type.
        /// </summary>
        /// <param name="useTransaction">Operation within a transaction.</param>
        private IEnumerable<int> GetAllArticleIds(bool useTransaction)
        {
            var ids = new List<int>();
            // Every node with NodeTypeID 0 counts, whether or not it has an Article link or a
            // status row.
            using (DataTable tbl = ExecuteDBQuery("SELECT ID FROM Node WHERE NodeTypeID=0", null, useTransaction))
            {
                foreach (DataRow fileInfo in tbl.Rows)
                {
                    ids.Add(Convert.ToInt32(fileInfo[0]));
                }
            }
            
            return ids;
        }

        /// <summary>
        /// Saves a simple luminaire (luminaire with no lamp). 
        /// Controls if it's a new node or an update of existing.
        /// </summary>
        /// <param name="luminaire">The given <see cref="Article"/> to be saved.</param>
        /// <param name="newNode">Create new node or an update of existing node.</param>
        public int SaveSimpleLuminaire(Article luminaire, bool newNode)
        {
            // Writes to other tables go through these repositories. This class itself writes only
            // the Article rows, the _ArticleStatus row and the LastModified stamp.
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();
            LampRepository lampRepository = Locator.Resolve<LampRepository>();
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            LumSearchRepository lumSearchRepository = Locator.Resolve<LumSearchRepository>();
            MountingRepository mountingRepository = Locator.Resolve<MountingRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();
            GroupRepository groupRepository = Locator.Resolve<GroupRepository>();
            DesignCategoryRepository designCategoryRepository = Locator.Resolve<DesignCategoryRepository>();
            // Replaced with an empty dictionary so that the parent-remapping loops near the end
            // see only entries added during this save, not ones left over from an earlier load or
            // save.
            repStorage.TempIdTable = new Dictionary<Geometry, object>();
            
            // A missing GUID is set on the passed object before anything is written, so the caller
            // sees the new value as well.
            if (string.IsNullOrEmpty(luminaire.UpdateGUID))
            {
                luminaire.UpdateGUID = Guid.NewGuid().ToString();
            }

            // Only lamps whose lamp data uses absolute photometry are passed to LampRepository.
            // These saves happen before BeginTransaction and outside the try block that rolls
            // back.
            foreach (LampGeometry lamp in
                luminaire.GetLamps().Where(lampGeometry => lampGeometry.LampData.IsAbsolutePhotometry))
            {
                // An ID of -1 marks a lamp that has not been stored yet; that test is passed on as
                // newLamp.
                bool newLamp = (lamp.ID == -1);
                lampRepository.SaveLamp(lamp, newLamp);
            }
            if (newNode)
            {
                // Everything from here on for a new node, including the GUID check, runs inside
                // this one transaction.
                this.BeginTransaction();
                try
                {

                //Sets a new created update guid if the given update guid information already exists in the database
                foreach(Information i in luminaire.Infos)
                {
                    // Only the first Information with defined flag 1 and type 25 is examined; the
                    // break ends the scan whether or not its content was replaced.
                    if(i.DialDefined == 1 && i.InformationTypeID == 25)
                    {
                        // A result other than -1 causes a fresh random GUID to replace the
                        // content, so the value stored differs from the one found.
                        if (structureRepository.CheckInformationInDB(i, true) != -1)
                        {
                            i.Content = Guid.NewGuid().ToString();
                        }
                        break;
                    }
                }

                // From here until EndTransaction, any exception rolls the transaction back and is
                // rethrown.
                int newId = structureRepository.CreateNewNode(Structure.FixedTables._NodeType.Article, 0, string.Empty, true);
                // The ID is written back to the article before it is checked. After a failed
                // creation, luminaire.ID therefore holds -1 when the exception propagates.
                luminaire.ID = newId;
                if (newId != -1)
                {
                    // Status, the link under node 1, plain and language-dependent information, and
                    // search applications are written first, in this order, before any group,
                    // geometry or file.
                    this.SaveArticleStatus(newId, luminaire.Status, true);
                    // Links node 1 as parent and the new node as child.
                    structureRepository.CreateLinkIfNotExists(1, StructureEnums.TableNames.Node, newId, StructureEnums.TableNames.Node);
                    structureRepository.SaveInformationList(luminaire, true);
                    structureRepository.SaveLangDepInfoList(luminaire, true);
                    lumSearchRepository.SaveLUMsearchApplicationForArticle(luminaire, true);
                    // Groups must arrive as link-only references; one that is not aborts the whole
                    // save through the rollback in the catch. GetSimpleLuminaire marks the groups
                    // it loads as LinkOnly, so an article loaded there and saved again passes this
                    // check.
                    foreach (Group group in luminaire.Groups)
                    {
                        if (group.LinkOnly)
                        {
                            structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, group.ID, StructureEnums.TableNames.Node);
                        }
                        else
                        {
                            throw new Exception("Groups should not be saved while luminaire is saved. Groups should be linked");
                        }
                    }

                    // Design categories follow the same link-only rule as groups and are likewise
                    // marked LinkOnly by GetSimpleLuminaire.
                    foreach (DesignCategory designCategory in luminaire.DesignCategories)
                    {
                        if (designCategory.LinkOnly)
                        {
                            structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, designCategory.ID, StructureEnums.TableNames.Node); 
                        }
                        else
                        {
                            throw new Exception("Design criteria should not be saved while luminaire is saved. Design criteria should be linked");
                        }

                    }

                    // ArticleInfoID is reset to -1 just above, so this branch runs for every new
                    // node. A new node therefore never reuses an Article row ID held by the passed
                    // object.
                    luminaire.ArticleInfoID = -1;
                    if (luminaire.ArticleInfoID == -1)
                    {
                        // The ID comes from GetNextFreeId and is written explicitly by the INSERT;
                        // the database is not asked to generate it. The new value is also written
                        // back to luminaire.ArticleInfoID.
                        int articleInfoID = structureRepository.GetNextFreeId("Article", true);
                        luminaire.ArticleInfoID = articleInfoID;
                        string queryString = "INSERT INTO Article (ID, InternalIdentifier, [TimeStamp], Manufacturer, LastModified) VALUES ([ID:], [InternalIdentifier:], [TimeStamp:], [Manufacturer:], [LastModified:])";
                        // TimeStamp and LastModified are sent as the text produced by
                        // GetDateTimeStringSave, bound as OleDbType.DBTimeStamp.
                        OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
                        {
                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, articleInfoID),
                            new OleDatabaseCommandParameter("InternalIdentifier", OleDbType.VarWChar, luminaire.InternalIdentifier),
                            new OleDatabaseCommandParameter("TimeStamp", OleDbType.DBTimeStamp, GetDateTimeStringSave(luminaire.TimeStamp)),
                            new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, luminaire.Manufacturer),
                            new OleDatabaseCommandParameter("LastModified", OleDbType.DBTimeStamp, GetDateTimeStringSave(luminaire.LastModified))
                        };
                        // Exactly one inserted row is required. Any other count throws, and the
                        // catch rolls the transaction back.
                        if (ExecuteDBNonQuery(queryString, queryParams, true) != 1)
                        {
                            throw new Exception("Save Article-Information failed");
                        }
                        // Connects the node as parent to the new Article row as child.
                        structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, articleInfoID, StructureEnums.TableNames.Article);
                    }
                    // Mounting and optional-mounting nodes are saved by MountingRepository and
                    // linked under the article only when present. Their returned IDs are linked
                    // without a -1 check.
                    if (luminaire.MountingNode != null)
                    {
                        int mountingId = mountingRepository.SaveMounting(luminaire.MountingNode, true);
                        structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, mountingId, StructureEnums.TableNames.Node);
                    }
                    if (luminaire.MountingOptionalsNode != null)
                    {
                        int mountingId = mountingRepository.SaveMountingOptionals(luminaire.MountingOptionalsNode, true);
                        structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, mountingId, StructureEnums.TableNames.Node);
                    }
                    // Link-only geometries keep their current ID and are only linked; the others
                    // are saved first and the ID returned by SaveGeometry is linked. A result of
                    // -1 skips the link without failing the save.
                    foreach (Geometry luminaireElement in luminaire.Geometries)
                    {
                        int guid = luminaireElement.ID;
                        if (!luminaireElement.LinkOnly)
                        {
                            guid = geometryRepository.SaveGeometry(luminaireElement, true);
                        }
                        if (guid != -1)
                        {
                            structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, guid, StructureEnums.TableNames.Node);
                        }
                    }

                    // Geometry combinations are always saved, never just linked, and each returned
                    // ID is linked under the new node.
                    foreach (var geometryCombi in luminaire.GeometryCombis)
                    {
                        int guid = geometryRepository.SaveGeometryCombi(geometryCombi, true);
                        structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, guid, StructureEnums.TableNames.Node);
                    }

                    foreach (File xfile in luminaire.Files)
                    {
                        // Each file reaches SaveFile with ID -1, the value used for unsaved
                        // records throughout this method. This changes the passed File objects.
                        xfile.ID = -1;
                        int guid = fileRepository.SaveFile(xfile, true);
                        structureRepository.CreateLinkIfNotExists(newId, StructureEnums.TableNames.Node, guid, StructureEnums.TableNames.Node);
                    }

                    //Zuordnung Geometrie - Information Photometrie (Licht/LDC) -> ParentGeometry neu berechnen
                    foreach (Geometry geo in repStorage.TempIdTable.Keys)
                    {
                        // Entries whose value is a Geometry name that geometry as the parent. The
                        // parent's ID is known only once the geometries have been saved, which is
                        // why this loop runs after the saving loops. Entries with a null or
                        // non-Geometry value are ignored.
                        if (repStorage.TempIdTable[geo] != null && repStorage.TempIdTable[geo] is Geometry)
                        {
                            int newParentGuid = ((Geometry)repStorage.TempIdTable[geo]).ID;
                            if (newParentGuid == -1)
                            {
                                // A parent still at -1 has no stored row, so its ID cannot be
                                // written as a reference; this aborts and rolls back the save.
                                throw new NotSupportedException("ParentID must not be -1");
                            }

                            // The child's information list is re-read from the database instead of
                            // using the in-memory geo.Infos.
                            List<Information> infos = structureRepository.GetInformationList(geo.ID, true);
                            bool found = false;
                            for (int i = 0; i < infos.Count; i++)
                            {
                                // The first defined type-26 record gets the parent ID as
                                // NumericContent and its ID set to -1, like the freshly built
                                // record below; if there is none, a new record is added. Example:
                                // a parent saved with ID 812 leaves the child with one type-26
                                // record whose NumericContent is 812.
                                if (infos[i].InformationTypeID == 26 && infos[i].DialDefined == (int)Structure.FixedTables._DialDefined.True)
                                {
                                    infos[i].ID = -1;
                                    infos[i].NumericContent = newParentGuid;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                Information info = new Information()
                                {
                                    ID = -1,
                                    DialDefined = (int)Structure.FixedTables._DialDefined.True,
                                    Content = string.Empty,
                                    InformationTypeID = 26,
                                    NumericContent = newParentGuid
                                };
                                infos.Add(info);
                            }
                            // The edited list replaces geo.Infos so that SaveInformationList,
                            // which takes the geometry, writes this list.
                            geo.Infos = infos;
                            // All information links of the geometry are deleted before the list is
                            // saved again, so the re-saved records replace the old links rather
                            // than sitting beside them.
                            structureRepository.DeleteAllInfoLinks(geo.ID, true);
                            structureRepository.SaveInformationList(geo, true);
                        }
                    }

                    // Regions are linked as child nodes of the new node. No old region links need
                    // clearing here because the node was just created.
                    this.SaveAssignedRegions(newId, luminaire.Regions);

                    // Commits only after every step above has succeeded; an exception in any of
                    // them skips this line and reaches the catch.
                    this.EndTransaction();
                }
                else
                {
                    // Reached when CreateNewNode returns -1. The throw lands in the catch below,
                    // which rolls back the still-open transaction.
                    throw new Exception("Article-Node-Creation failed");
                }
                }
                catch
                {
                    // After the rollback, "throw;" rethrows the original exception with its stack
                    // trace, so the caller sees the real cause.
                    this.RollBackTransaction();
                    throw;
                }
            }
            else // existing node?
            {
                // Checked before BeginTransaction, so an invalid ID throws without opening a
                // transaction.
                if (luminaire.ID < 0)
                {
                    throw new Exception("Update failed: Invalid node id " + luminaire.ID);
                }

                this.BeginTransaction();
                try
                {

                // The update rewrites rather than merges: the article's links are deleted and
                // rebuilt from the passed object. Each delete comes before its re-save, so entries
                // removed from the object also disappear from the database.
                this.SaveArticleStatus(luminaire.ID, luminaire.Status, true);
                // LastModified is stamped on the Article row named by ArticleInfoID, before that
                // row's other fields are written below.
                this.UpdateArticleLastModified(luminaire.ArticleInfoID, true);
                structureRepository.DeleteAllInfoLinks(luminaire.ID, true);
                structureRepository.DeleteAllLangDepInfoLinks(luminaire.ID, true);
                structureRepository.SaveInformationList(luminaire, true);
                structureRepository.SaveLangDepInfoList(luminaire, true);
                groupRepository.DeleteAllGroupLinks(luminaire.ID, true);
                designCategoryRepository.DeleteAllDesignCategorieLinks(luminaire.ID, true);
                // Runs before the group, design-category, mounting, geometry and combination links
                // below are re-created with CreateLinkIfNotExists.
                structureRepository.DeleteAllNodeLinks(luminaire.ID, true);
                lumSearchRepository.SaveLUMsearchApplicationForArticle(luminaire, true);

                // Same link-only rule for groups as in the new-node path; a group that is not
                // link-only rolls back the whole update.
                foreach (Group group in luminaire.Groups)
                {
                    if (group.LinkOnly)
                    {
                        structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, group.ID, StructureEnums.TableNames.Node);
                    }
                    else
                    {
                        throw new Exception("Groups should not be saved while luminaire is saved. Groups should be linked");
                    }
                }

                foreach (DesignCategory designCategory in luminaire.DesignCategories)
                {
                    if (designCategory.LinkOnly)
                    {
                        structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, designCategory.ID, StructureEnums.TableNames.Node);
                    }
                    else
                    {
                        throw new Exception("Design criteria should not be saved while luminaire is saved. Design criteria should be linked");
                    }
                }

                // An article without an Article row gets a new one. Links of child type 0 under
                // the node are removed first, then the new row is inserted and linked.
                if (luminaire.ArticleInfoID == -1)
                {
                    structureRepository.DeleteLinkByChildType(luminaire.ID, 0, true);
                    // As in the new-node path, the ID comes from GetNextFreeId and is written back
                    // to the article. Here the identifier is shortened to at most 255 characters
                    // before the insert.
                    int articleInfoID = structureRepository.GetNextFreeId("Article", true);
                    luminaire.ArticleInfoID = articleInfoID;
                    OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
                    {
                        new OleDatabaseCommandParameter("ID", OleDbType.Integer, articleInfoID),
                        new OleDatabaseCommandParameter("InternalIdentifier", OleDbType.VarWChar, Structure.Logging.Helper.ShortenString(luminaire.InternalIdentifier, 255)),
                        new OleDatabaseCommandParameter("TimeStamp", OleDbType.DBTimeStamp, GetDateTimeStringSave(luminaire.TimeStamp)),
                        new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, luminaire.Manufacturer),
                        new OleDatabaseCommandParameter("LastModified", OleDbType.DBTimeStamp, GetDateTimeStringSave(luminaire.LastModified))
                    };
                    if (ExecuteDBNonQuery("INSERT INTO Article (ID, InternalIdentifier, [TimeStamp], Manufacturer, LastModified) VALUES ([ID:], [InternalIdentifier:], [TimeStamp:], [Manufacturer:], [LastModified:])", queryParams, true) != 1)
                    {
                        throw new Exception("Save Article-Information failed");
                    }
                    structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, articleInfoID, StructureEnums.TableNames.Article);
                }
                else
                {
                    // An existing Article row only gets InternalIdentifier (shortened to 255
                    // characters) and Manufacturer updated. TimeStamp is left as stored, and
                    // LastModified was already set by UpdateArticleLastModified.
                    OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
                    {
                        new OleDatabaseCommandParameter("InternalIdentifier", OleDbType.VarWChar, Structure.Logging.Helper.ShortenString(luminaire.InternalIdentifier, 255)),
                        new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, luminaire.Manufacturer),
                        new OleDatabaseCommandParameter("ID", OleDbType.Integer, luminaire.ArticleInfoID)
                    };
                    // Exactly one row must change. A stale ArticleInfoID that matches no row
                    // throws and rolls back.
                    if (ExecuteDBNonQuery("UPDATE Article SET InternalIdentifier=[InternalIdentifier:], Manufacturer=[Manufacturer:] WHERE ID=[ID:]", queryParams, true) != 1)
                    {
                        throw new Exception("Update Article-Information failed");
                    }
                }

                // Same mounting handling as for a new node, now linked under the existing ID after
                // the earlier link deletion.
                if (luminaire.MountingNode != null)
                {
                    int mountingId = mountingRepository.SaveMounting(luminaire.MountingNode, true);
                    structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, mountingId, StructureEnums.TableNames.Node);
                }
                if (luminaire.MountingOptionalsNode != null)
                {
                    int mountingId = mountingRepository.SaveMountingOptionals(luminaire.MountingOptionalsNode, true);
                    structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, mountingId, StructureEnums.TableNames.Node);
                }
                // Same geometry handling as the new-node path. Link-only geometries keep their ID,
                // saved ones use the returned ID, and -1 skips the link.
                foreach (Geometry luminaireElement in luminaire.Geometries)
                {
                    int newguid = luminaireElement.ID;
                    if (!luminaireElement.LinkOnly)
                    {
                        newguid = geometryRepository.SaveGeometry(luminaireElement, true);
                    }
                    if (newguid != -1)
                    {
                        structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, newguid, StructureEnums.TableNames.Node);
                    }
                }

                foreach (var geometryCombi in luminaire.GeometryCombis)
                {
                    int guid = geometryRepository.SaveGeometryCombi(geometryCombi, true);
                    structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, guid, StructureEnums.TableNames.Node);
                }

                // Files go through SaveFileList with the node ID here, whereas the new-node path
                // saves each file separately with its ID set to -1.
                fileRepository.SaveFileList(luminaire.ID, luminaire.Files, true);

                // Same parent-ID rewrite as in the new-node path, with the same -1 check and
                // type-26 record handling.
                foreach (Geometry geo in repStorage.TempIdTable.Keys)
                {
                    if (repStorage.TempIdTable[geo] != null && repStorage.TempIdTable[geo] is Geometry)
                    {
                        int newParentGuid = ((Geometry)repStorage.TempIdTable[geo]).ID;
                        if (newParentGuid == -1)
                        {
                            throw new NotSupportedException("ParentID must not be -1");
                        }

                        List<Information> infos = structureRepository.GetInformationList(geo.ID, true);
                        bool found = false;
                        for (int i = 0; i < infos.Count; i++)
                        {
                            if (infos[i].InformationTypeID == 26 && infos[i].DialDefined == (int)Structure.FixedTables._DialDefined.True)
                            {
                                infos[i].ID = -1;
                                infos[i].NumericContent = newParentGuid;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            Information info = new Information
                            {
                                ID = -1,
                                DialDefined = (int)Structure.FixedTables._DialDefined.True,
                                InformationTypeID = 26,
                                Content = string.Empty,
                                NumericContent = newParentGuid
                            };
                            infos.Add(info);
                        }
                        geo.Infos = infos;
                        structureRepository.DeleteAllInfoLinks(geo.ID, true);
                        structureRepository.SaveInformationList(geo, true);
                    }
                }

                // Old region links (child node type 33) are cleared before the passed regions are
                // linked, so the stored regions follow luminaire.Regions.
                this.ClearAssignedRegions(luminaire.ID, true);
                this.SaveAssignedRegions(luminaire.ID, luminaire.Regions);

                // CleanUpDatabase runs inside the transaction, so a failure there also rolls back
                // the update.
                structureRepository.CleanUpDatabase(true);
                this.EndTransaction();
                }
                catch
                {
                    this.RollBackTransaction();
                    throw;
                }
            }
            // For a new node this is the ID from CreateNewNode; for an update it is the unchanged
            // passed ID.
            return luminaire.ID;
        }

        /// <summary>
        /// Converts the given <paramref name="date"/> to a valid Jet database string.
        /// </summary>
        /// <param name="date">DateTimeStampt, which shall get converted.</param>
        /// <returns><paramref name="date"/> converted to string.</returns>
        private string GetDateTimeStringSave(DateTime date)
        {
            // Round-trips the value through its invariant-culture text form. That form has whole
            // seconds only, so for example 12:30:45.678 comes back as 12:30:45. If the parse
            // fails, the original value is used unchanged.
            DateTime result;
            if (DateTime.TryParse(date.ToString(Globalization.CultureInfo.InvariantCulture), Globalization.CultureInfo.InvariantCulture, Globalization.DateTimeStyles.None, out result))
            {
                date = result;
            }
            // ToString() without arguments uses the current thread culture, so the text sent to
            // the database depends on that culture's settings.
            return date.ToString();
        }


        /// <summary>
        /// Clears the assigned regions.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        private void ClearAssignedRegions(int articleId, bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            // Removes the article's node links to child nodes of type 33, the same node type
            // GetSimpleLuminaire loads as Regions.
            structureRepository.DeleteNodeLinkByChildNodeType(articleId, 33, transaction);
        }

        /// <summary>
        /// Saves the assigned regions.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        /// <param name="assignedRegions">The assigned regions.</param>
        private void SaveAssignedRegions(int articleId, List<Region> assignedRegions)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            // Only adds links and never removes any, so a replacement needs ClearAssignedRegions
            // first, as the update path does. No transaction flag is passed to
            // CreateLinkIfNotExists here.
            foreach (Region region in assignedRegions)
            {
                structureRepository.CreateLinkIfNotExists(articleId, StructureEnums.TableNames.Node, region.ID, StructureEnums.TableNames.Node);
            }

        }

        /// <summary>
        /// Saves the article status.
        /// </summary>
        /// <param name="articleID">The article ID.</param>
        /// <param name="status">The status.</param>
        /// <param name="transaction">Operation within a transaction.</param>
        /// <exception cref="System.Exception">If operation failed.</exception>
        public void SaveArticleStatus(int articleID, int status, bool transaction)
        {
            // Works as an upsert: HasArticleStatus decides between UPDATE and INSERT, and both
            // must affect exactly one row. If more than one _ArticleStatus row exists for the
            // article, the UPDATE changes several rows and the check throws.
            if (this.HasArticleStatus(articleID, transaction))
            {
                OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
                {
                    new OleDatabaseCommandParameter("ArticleStatusID", OleDbType.Integer, status),
                    new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID)
                };
                if (ExecuteDBNonQuery("UPDATE _ArticleStatus SET ArticleStatusID=[ArticleStatusID:] WHERE ArticleID=[ArticleID:]", queryParams, transaction) != 1)
                {
                    throw new Exception("Save Article-Status-Information failed");
                }
            }
            else
            {
                // The INSERT creates the status row when none exists yet, for example for a node
                // just created by SaveSimpleLuminaire.
                OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
                {
                    new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID),
                    new OleDatabaseCommandParameter("ArticleStatusID", OleDbType.Integer, status)
                };
                if (ExecuteDBNonQuery("INSERT INTO _ArticleStatus (ArticleID, ArticleStatusID) VALUES ([ArticleID:], [ArticleStatusID:])", queryParams, transaction) != 1)
                {
                    throw new Exception("Save Article-Status-Information failed");
                }
            }
        }

        /// <summary>
        /// Updates the last modified date of an article.
        /// </summary>
        /// <param name="articleId">The id of the desired article.</param>
        /// <param name="transaction">Operation within a transaction.</param>
        /// <exception cref="System.Exception">If operation failed.</exception>
        public void UpdateArticleLastModified(int articleId, bool transaction)
        {
            // The stamp is DateTime.UtcNow, bound as OleDbType.Date.
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {new OleDatabaseCommandParameter("LastModified", OleDbType.Date, DateTime.UtcNow),
                new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleId)
            };
            // The affected-row count is not checked, so an ID with no Article row changes nothing
            // and raises no error.
            ExecuteDBNonQuery("UPDATE Article SET LastModified=[LastModified:] WHERE ID=[ArticleID]", queryParams, transaction);
        }

        /// <summary>
        /// Returns the article id for the given node/article
        /// </summary>
        /// <param name="articleId">A node.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        /// <returns>The aritcle id.</returns>
        public int GetArticleInfoId(int articleId, bool transaction)
        {
            // Follows the Link row with ChildTableNameID 0 from the node (parent) to its Article
            // row (child). This is the reverse of GetArticleNodeId.
            string sqlCommand = "SELECT ChildID FROM Link WHERE ChildTableNameID = 0 AND ParentID=[ParentID:]";
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, articleId),
            };
            DataTable tbl = this.ExecuteDBQuery(sqlCommand, queryParams, false);
            if (tbl.Rows.Count > 0)
            {
                return Convert.ToInt32(tbl.Rows[0][0]);
            }
            else
            {
                // 0, not -1, is returned when the node has no such link. The first row wins if
                // there are several.
                return 0;
            }
        }

        /// <summary>
        /// Returns the article NodeID for the given an article id.
        /// </summary>
        /// <param name="articleInfoId">An article id.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        /// <returns>The article node id.</returns>
        public int GetArticleNodeId(int articleInfoId, bool transaction)
        {
            // Reverse direction: from an Article row (child) back to the node (parent) through the
            // same ChildTableNameID 0 link.
            string sqlCommand = "SELECT ParentID FROM Link WHERE ChildTableNameID = 0 AND ChildID=[ChildId:]";
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("ChildId", OleDbType.Integer, articleInfoId),
            };
            DataTable tbl = this.ExecuteDBQuery(sqlCommand, queryParams, false);
            if (tbl.Rows.Count > 0)
            {
                return Convert.ToInt32(tbl.Rows[0][0]);
            }
            else
            {
                // 0 is returned when no node links to this Article row.
                return 0;
            }
        }

        /// <summary>
        /// Query Database whether Luminaire has article status.
        /// </summary>
        /// <param name="articleID">The article ID.</param>
        /// <param name="transaction">Operation within a transaction.</param>
        /// <exception cref="System.Exception">If operation failed.</exception>
        public bool HasArticleStatus(int articleID, bool transaction)
        {
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID)
            };
            // True when at least one status row exists. SaveArticleStatus uses this to choose
            // between UPDATE and INSERT.
            return (ExecuteDBQuery("SELECT [_ArticleStatus].ArticleStatusID FROM _ArticleStatus\r\n" +
            "            WHERE [_ArticleStatus].ArticleID=[ArticleID:]", queryParams, transaction).Rows.Count > 0) ? true : false;
        }

        /// <summary>
        /// Query Database for article status.
        /// </summary>
        /// <param name="articleID">The article.</param>
        /// <param name="transaction">The transaction.</param>
        public int GetArticleStatus(int articleID, bool transaction)
        {
            // 0 is returned both for a missing status row and for a stored status of 0; callers
            // cannot tell the two apart from this value.
            int status = 0;
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("ArticleID", OleDbType.Integer, articleID)
            };
            DataTable statusTable = ExecuteDBQuery("SELECT [_ArticleStatus].ArticleStatusID FROM _ArticleStatus\r\n" +
            "            WHERE [_ArticleStatus].ArticleID=[ArticleID:]", queryParams, transaction);
            if (statusTable.Rows.Count > 0)
            {
                // Only the first status row is read if several exist.
                status = Convert.ToInt32(statusTable.Rows[0]["ArticleStatusID"]);
            }
            return status;
        }

        /// <summary>
        /// Query Database for articles matching the given article status.
        /// </summary>
        /// <param name="articleStatus">Status of the article.</param>
        /// <param name="transaction">The transaction.</param>
        public List<Item> GetArticlesByStatus(StructureEnums.ArticleStatus articleStatus, bool transaction)
        {
            List<Item> items = new List<Item>();
            // The LEFT JOIN keeps article nodes without a status row; their null status is skipped
            // by the check below.
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("NodeType", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
            };
            foreach (DataRow statusTable in ExecuteDBQuery("SELECT Node.ID, [_ArticleStatus].ArticleStatusID\r\n" +
                "            FROM Node LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID\r\n" +
                "            WHERE Node.NodeTypeID=[NodeType:]", queryParams, transaction).Rows)
            {
                // Keeps a row only if every bit of articleStatus is set. Example: with
                // articleStatus 4, a stored 6 gives 6 & 4 = 4 and is kept, while a stored 2 gives
                // 0 and is dropped. If articleStatus is 0, every non-null status passes.
                if ((statusTable[1] != DBNull.Value)
                    && (((long)Convert.ToUInt64(statusTable[1]) & (int)articleStatus) == (int)articleStatus)
                )
                {
                    // The Item carries the node ID, an empty name and the raw status converted to
                    // UInt64.
                    Item item = new Item(Convert.ToInt32(statusTable[0]), string.Empty, Convert.ToUInt64(statusTable[1]));
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Query Database for all luminaires filtered by the given article status.
        /// </summary>
        /// <param name="articleStatus">Status of the article.</param>
        /// <param name="transaction">The transaction.</param>
        public DataTable GetLuminaireTableByStatus(StructureEnums.ArticleStatus articleStatus, bool transaction)
        {
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
                new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Name),
                new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Number)
            };
            DataTable tblResult = ExecuteDBQuery(
                "SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID\r\n" +
                "            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID\r\n" +
                "            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]",
                queryParams, transaction);
            // Walks the rows backwards so that RemoveAt never shifts a row that has not been
            // checked yet.
            for (int i = tblResult.Rows.Count - 1; i >= 0; i--)
            {
                // Removes rows with a null status and rows missing any bit of articleStatus; this
                // is the same rule as GetArticlesByStatus.
                if (
                    (tblResult.Rows[i][4] == DBNull.Value) ||
                    ((((long)Convert.ToUInt64(tblResult.Rows[i][4])) & ((int)articleStatus)) != (int)articleStatus))
                {
                    tblResult.Rows.RemoveAt(i);
                }
            }
            return tblResult;
        }

        /// <summary>
        /// Gets the luminaire table by the given status (AND / OR).
        /// </summary>
        /// <param name="articleStatiIncluded">The article status definitions.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        public DataTable GetLuminaireTableByStatus(List<StructureEnums.ArticleStatus> articleStatiIncluded, List<StructureEnums.ArticleStatus> articleStatiExcluded, bool transaction)
        {
            // Times the query and the filtering; the elapsed milliseconds are written to the
            // console before returning.
            Stopwatch time = new Stopwatch();
            time.Start();
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
                new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Name),
                new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Number)
            };
            // Each list is ORed into one bit mask, and an empty list gives 0. Example: included
            // values 1 and 4 give the mask 5.
            int statusFlag = articleStatiIncluded.Aggregate(0, (current, status) => current | (int)status);
            int statusFlag2 = articleStatiExcluded.Aggregate(0, (current, status) => current | (int)status);
            DataTable tblResult = ExecuteDBQuery(
                "SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID\r\n" +
                "            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID\r\n" +
                "            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]",
                queryParams, transaction);

            for (int i = tblResult.Rows.Count - 1; i >= 0; i--)
            {
                // A row stays only if its status holds every included bit. A null status is
                // allowed only when no inclusion was requested (mask 0), and a mask of 0 lets
                // every non-null status pass, since x & 0 == 0.
                if (((tblResult.Rows[i][4] == DBNull.Value) && (statusFlag != 0)) || (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & statusFlag) != statusFlag))
                {
                    tblResult.Rows.RemoveAt(i);
                }
                else if (statusFlag2 != 0 && tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & statusFlag2) == statusFlag2)
                {
                    // A row is also removed if it holds every excluded bit. Example: included mask
                    // 5, excluded mask 10, status 7: 7 & 5 = 5 passes, 7 & 10 = 2 is not 10, so
                    // the row stays.
                    tblResult.Rows.RemoveAt(i);
                }
            }
            time.Stop();
            Console.WriteLine("ArticleRepository::GetLuminaireTableByStatus: " + time.ElapsedMilliseconds + " ms");
            return tblResult;
        }

        /// <summary>
        /// Gets the luminaire table by status where statii are logically (AND) included (OR) excluded
        /// </summary>
        /// <param name="articleStatiIncluded">List of statii that must be in Database</param>
        /// <param name="articleStatiExcluded">List of statii that should be taken out</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public DataTable GetLuminaireTableByStatusIncANDExcOR(List<StructureEnums.ArticleStatus> articleStatiIncluded, List<StructureEnums.ArticleStatus> articleStatiExcluded, bool transaction)
        {
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
                new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Name),
                new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Number)
            };
            // Same mask building as GetLuminaireTableByStatus; an empty exclusion list gives 0 and
            // removes nothing below.
            int statusFlag = articleStatiIncluded.Aggregate(0, (current, status) => current | (int)status);
            int statusFlag2 = articleStatiExcluded.Aggregate(0, (current, status) => current | (int)status);
            DataTable tblResult = ExecuteDBQuery(
                "SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID\r\n" +
                "            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID\r\n" +
                "            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]",
                queryParams, transaction);

            for (int i = tblResult.Rows.Count - 1; i >= 0; i--)
            {
                // Inclusion works as in GetLuminaireTableByStatus: every included bit is required,
                // and null is allowed only for an empty inclusion list.
                if (((tblResult.Rows[i][4] == DBNull.Value) && (statusFlag != 0)) || (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & statusFlag) != statusFlag))
                {
                    tblResult.Rows.RemoveAt(i);
                }
                else if (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & statusFlag2) > 0)
                {
                    // Exclusion drops a row that holds any excluded bit. With included mask 5,
                    // excluded mask 10 and status 7, 7 & 10 = 2 > 0 removes the row here, while
                    // GetLuminaireTableByStatus keeps it.
                    tblResult.Rows.RemoveAt(i);
                }
            }

            return tblResult;
        }

        /// <summary>
        /// Gets the luminaire table by status or excluded status lists
        /// </summary>
        /// <param name="articleStatiIncluded">The article status definitions.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        public DataTable GetLuminaireTableByStatusOR(List<StructureEnums.ArticleStatus> articleStatiIncluded, List<StructureEnums.ArticleStatus> articleStatiExcluded, bool transaction)
        {
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article),
                new OleDatabaseCommandParameter("LangDepInfoTypeID", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Name),
                new OleDatabaseCommandParameter("LangDepInfoTypeIDNum", OleDbType.Integer, Structure.FixedTables._LanguageDependentInfoType.Number)
            };
            // Same mask building as the other list-based variants; an empty inclusion list makes
            // the first test keep every row.
            int statusFlag = articleStatiIncluded.Aggregate(0, (current, status) => current | (int)status);
            int statusFlag2 = articleStatiExcluded.Aggregate(0, (current, status) => current | (int)status);
            DataTable tblResult = ExecuteDBQuery(
                "SELECT Node.ID AS ArticleNodeID, Article.InternalIdentifier, LanguageDependentInfo.Content, LanguageDependentInfoNum.Content AS ArticleNumber, [_ArticleStatus].ArticleStatusID\r\n" +
                "            FROM (((((Node LEFT JOIN (LanguageDependentInfo RIGHT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) LEFT JOIN Link ON Node.ID = Link.ParentID) LEFT JOIN Article ON Link.ChildID = Article.ID) LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLinkNum ON Node.ID = LanguageDependentInfoLinkNum.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfoNum ON LanguageDependentInfoLinkNum.ChildID = LanguageDependentInfoNum.ID) LEFT JOIN _ArticleStatus ON Node.ID = [_ArticleStatus].ArticleID\r\n" +
                "            WHERE Node.NodeTypeID=[NodeTypeID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LangDepInfoTypeID:] AND LanguageDependentInfo.LanguageID=0 AND LanguageDependentInfoNum.DialDefined=1 AND LanguageDependentInfoNum.LanguageID=0 AND LanguageDependentInfoNum.LanguageDependentInfoTypeID=[LangDepInfoTypeIDNum:]",
                queryParams, transaction);

            for (int i = tblResult.Rows.Count - 1; i >= 0; i--)
            {
                // Here one included bit is enough: a non-null status is removed only when it
                // shares no bit with a non-zero mask. Example: with mask 5, status 2 gives 0 and
                // is removed, and status 4 gives 4 and stays.
                if (((tblResult.Rows[i][4] == DBNull.Value) && (statusFlag != 0)) || (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & statusFlag) == 0 && (statusFlag != 0)))
                {
                    tblResult.Rows.RemoveAt(i);
                }
                else if (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & statusFlag2) > 0)
                {
                    // As in GetLuminaireTableByStatusIncANDExcOR, any shared excluded bit removes
                    // the row.
                    tblResult.Rows.RemoveAt(i);
                }
            }

            return tblResult;
        }

        /// <summary>
        /// Gets all luminaires not matching the given article status.
        /// </summary>
        /// <param name="articleStatus">Status of the article.</param>
        /// <param name="transaction">The transaction.</param>
        public DataTable GetLuminaireTableWithoutStatus(StructureEnums.ArticleStatus articleStatus, bool transaction)
        {
            Stopwatch time = Stopwatch.StartNew();
            // Unlike the other table queries, the type IDs are written into the SQL text and no
            // parameters are bound. The name text is inner-joined, so nodes without a language-0
            // name are missing; the number is LEFT-joined, so ArticleNumber may be null. The inner
            // join on _ArticleStatus drops nodes without a status row.
            const string sqlComm = @"
                SELECT articleNode.ID AS ArticleNodeID, idf.InternalIdentifier, 
                    name.Content, num.Content as ArticleNumber,
                    ast.ArticleStatusID

                FROM (((((
                    SELECT *
                    FROM Node
                    WHERE NodeTypeID = 0 AND NodeSubTypeID = 0
                ) as articleNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 0 
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = articleNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = articleNode.ID)

                INNER JOIN (
                    SELECT link.ParentID as id, p.InternalIdentifier
                    FROM Link
                    INNER JOIN Article as p ON
                        p.ID = link.ChildID
                    WHERE link.ChildTableNameID=0) as idf on
                    idf.id = articleNode.id
                )

                INNER JOIN _ArticleStatus as ast on
                    ast.ArticleID = articleNode.ID)";

            // null is passed because the query has no parameter markers.
            DataTable tblResult = ExecuteDBQuery(sqlComm, null, transaction);

            for (int i = tblResult.Rows.Count - 1; i >= 0; i--)
            {
                // Removes rows that have every bit of articleStatus set; rows with only some of
                // those bits stay. Example: with articleStatus 6, status 4 gives 4 and stays,
                // while status 7 gives 6 and is removed.
                if (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & (int)articleStatus) == (int)articleStatus)
                {
                    tblResult.Rows.RemoveAt(i);
                }
            }
            time.Stop();
            Console.WriteLine("ArticleRepository::GetLuminaireTableWithoutStatus " + time.ElapsedMilliseconds + " ms");
            return tblResult;
        }

        /// <summary>
        /// Gets the luminaire table without a given status definition.
        /// </summary>
        /// <param name="articleStatus">The article status.</param>
        /// <param name="orderByField">The order by field.</param>
        /// <param name="transaction">The transaction.</param>
        public DataTable GetLuminaireTableWithoutStatusOrderBy(StructureEnums.ArticleStatus articleStatus, string orderByField, bool transaction)
        {
            // Same query as GetLuminaireTableWithoutStatus with ORDER BY idf.InternalIdentifier
            // appended.
            const string sqlComm = @"
                SELECT articleNode.ID AS ArticleNodeID, idf.InternalIdentifier, 
                    name.Content, num.Content as ArticleNumber,
                    ast.ArticleStatusID

                FROM (((((
                    SELECT *
                    FROM Node
                    WHERE NodeTypeID = 0 AND NodeSubTypeID = 0
                ) as articleNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 0 
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = articleNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = articleNode.ID)

                INNER JOIN (
                    SELECT link.ParentID as id, p.InternalIdentifier
                    FROM Link
                    INNER JOIN Article as p ON
                        p.ID = link.ChildID
                    WHERE link.ChildTableNameID=0) as idf on
                    idf.id = articleNode.id
                )

                INNER JOIN _ArticleStatus as ast on
                    ast.ArticleID = articleNode.ID)
                
                ORDER BY idf.InternalIdentifier;";

             Stopwatch time = Stopwatch.StartNew();
             DataTable tblResult = ExecuteDBQuery(sqlComm, null, transaction);

             for (int i = tblResult.Rows.Count - 1; i >= 0; i--)
             {
                 // Same removal rule as GetLuminaireTableWithoutStatus. Removing rows by index
                 // keeps the remaining ones in the ORDER BY sequence.
                 if (tblResult.Rows[i][4] != DBNull.Value && (Convert.ToInt32(tblResult.Rows[i][4]) & (int)articleStatus) == (int)articleStatus)
                 {
                     tblResult.Rows.RemoveAt(i);
                 }
             }
             time.Stop();
             Console.WriteLine("ArticleRepository::GetLuminaireTableWithoutStatusOrderBy" + time.ElapsedMilliseconds + " ms");
            return tblResult;
        }

    
        /// <summary>
        /// Returns the article with the given ID, as far as possible. Will <b>NOT</b> return Photometrydata, Lamp Rows and <c>Article.Status</c>.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The language ID.</param>
        /// <returns>Matching <see cref="Article"/>.</returns>
        /// <remarks>This method should only be used for table building purposes.</remarks>
        public Article GetIncompleteLuminaire(int nodeID, int langID)
        {
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();
            try
            {
                // The flag is set only for the duration of the call, and the finally block clears
                // it even if GetSimpleLuminaire throws. If the catalogue cache is on and already
                // holds the node, the cached article is returned no matter what this flag says.
                repStorage.ForSearchTableBuilderOnly = true;
                return GetSimpleLuminaire(nodeID, langID);
            }
            finally
            {
                repStorage.ForSearchTableBuilderOnly = false;
            }
        }

        /// <summary>
        /// Gets the luminaire using file cache.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The language ID.</param>
        /// <returns></returns>
        public Article GetLuminaireUsingFileCache(int nodeID, int langID)
        {
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();
            try
            {
                // Same set-and-clear pattern for UseFileContentCache; a cache hit in
                // GetSimpleLuminaire returns before the flag has any effect on loading.
                repStorage.UseFileContentCache = true;
                return GetSimpleLuminaire(nodeID, langID);
            }
            finally
            {
                repStorage.UseFileContentCache = false;
            }
        }

        /// <summary>
        /// Returns the article with the given ID as far as it is ULD ready (no lampdata incl. Photometrydata, Lamp Rows and Article.Status) for maximum perfomance on import and export.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The language ID.</param>
        public Article GetUldReadyLuminaire(int nodeID, int langID)
        {
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();
            try
            {
                // Both flags are set together and both are cleared in finally. ForUldUsageOnly
                // makes GetSimpleLuminaire skip groups, search applications, design categories and
                // regions.
                repStorage.UseFileContentCache = true;
                repStorage.ForUldUsageOnly = true;
                return GetSimpleLuminaire(nodeID, langID);
            }
            finally
            {
                repStorage.UseFileContentCache = false;
                repStorage.ForUldUsageOnly = false;
            }
        }

        /// <summary>
        /// Gets the Ldc information of the given article.
        /// Retrieves minimal data.
        /// </summary>
        /// <param name="nodeID">The node identifier.</param>
        public Article GetLdcInformation(int nodeID)
        {
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();

            // The flags are set before the try, so the finally always clears them once this point
            // is reached.
            repStorage.ForSearchTableBuilderOnly = true;
            repStorage.GetOnlyLdcInfos = true;
            // TempIdTable is emptied here but not cleared in finally, so it still holds this
            // call's entries after the method returns.
            repStorage.TempIdTable = new Dictionary<Geometry, object>();

            try
            {
                // Only language-0 texts are loaded, and they are read with the transaction flag
                // false.
                Article result = new Article
                {
                    ID = nodeID,
                    LangDepInfos = structureRepository.GetLanguageDependentInformationList(nodeID, 0, false)
                };
                OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
                {
                    new OleDatabaseCommandParameter("ArticleTableName", OleDbType.Integer, 0),
                    new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID)
                };
                // Finds the Article row linked to the node through Link with ChildTableNameID 0.
                // Without such a row, the Article fields keep their defaults.
                DataTable tblArticleInfos = ExecuteDBQuery("SELECT Article.ID AS ArticleID, Article.InternalIdentifier, Article.TimeStamp, Article.Manufacturer, Article.LastModified\r\n" +
                    "                FROM Node INNER JOIN (Article INNER JOIN Link ON Article.ID = Link.ChildID) ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)\r\n" +
                    "                WHERE Link.ChildTableNameID=[ArticleTableName:] AND Node.ID=[NodeID:]", queryParams, false);
                if (tblArticleInfos.Rows.Count > 0)
                {
                    result.ArticleInfoID = Convert.ToInt32(tblArticleInfos.Rows[0]["ArticleID"]);
                    result.InternalIdentifier = (string)tblArticleInfos.Rows[0]["InternalIdentifier"];
                    DateTime creationDate;
                    // TimeStamp is read with "as string", so a non-string or unparsable value
                    // falls back to DateTime.UtcNow instead of throwing.
                    result.TimeStamp = DateTime.TryParse(tblArticleInfos.Rows[0]["TimeStamp"] as string, out creationDate) ? creationDate : DateTime.UtcNow;
                    // A null LastModified also falls back to the current UTC time.
                    if (tblArticleInfos.Rows[0]["LastModified"] is DBNull)
                    {
                        result.LastModified = DateTime.UtcNow;
                    }
                    else
                    {
                        result.LastModified = Convert.ToDateTime(tblArticleInfos.Rows[0]["LastModified"]);
                    }
                    // Manufacturer and InternalIdentifier are cast directly and throw if the
                    // column is null.
                    result.Manufacturer = (string)tblArticleInfos.Rows[0]["Manufacturer"];
                }
                // TempIdTable was emptied above, so any entries the loop below finds were added
                // during these loads.
                result.Geometries = geometryRepository.GetGeometryList(nodeID, 0, true);
                result.GeometryCombis = geometryRepository.GetGeometryCombiList(nodeID, 0, false);

                //Zuordnung Geometrie - Information Photometrie (Licht/LDC) -> ParentGeometry verknüpfen
                foreach (Geometry geo in repStorage.TempIdTable.Keys)
                {
                    // On the reading side, entries carry an int parent ID, whereas the save path
                    // stores Geometry objects. Only int values are wired here.
                    if (repStorage.TempIdTable[geo] != null && repStorage.TempIdTable[geo] is int)
                    {
                        int parentGuid = (int)repStorage.TempIdTable[geo];
                        if (parentGuid == -1)
                        {
                            throw new NotSupportedException("ParentID of geometry with ID " + geo.ID + " must not be -1");
                        }
                        Geometry parentGeo = null;
                        // The parent is found by a linear search over the same keys, so it must
                        // itself be a loaded geometry of this article. Example: a key whose value
                        // is 812 gets Parent set to the key geometry with ID 812; if no such key
                        // exists, the method throws.
                        foreach (Geometry g in repStorage.TempIdTable.Keys)
                        {
                            if (g.ID == parentGuid)
                            {
                                parentGeo = g;
                                break;
                            }
                        }
                        if (parentGeo == null)
                        {
                            throw new NotSupportedException("Unable to locate parent geometry in current article.");
                        }
                        geo.Parent = parentGeo;
                    }
                }
                return result;
            }
            finally
            {
                // TempIdTable is not among the values reset here.
                repStorage.ForSearchTableBuilderOnly = false;
                repStorage.GetOnlyLdcInfos = false;
            }
        }
        
        /// <summary>
        /// Returns the art with an additional (the given) language in <see cref="Node.Name"/>.
        /// For example: <c>luminaire.Name.GetDescription(1); // returns german description</c>.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="langID">The language ID.</param>
        /// <returns>The simple luminaire.</returns>
        public Article GetSimpleLuminaire(int nodeID, int langID)
        {
            RepositoryStorage repStorage = Locator.Resolve<RepositoryStorage>();
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            LumSearchRepository lumSearchRepository = Locator.Resolve<LumSearchRepository>();
            MountingRepository mountingRepository = Locator.Resolve<MountingRepository>();
            GeometryRepository geometryRepository = Locator.Resolve<GeometryRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();
            GroupRepository groupRepository = Locator.Resolve<GroupRepository>();
            DesignCategoryRepository designCategoryRepository = Locator.Resolve<DesignCategoryRepository>();
			RegionRepository regions = Locator.Resolve<RegionRepository>();

            // With the catalogue cache on, a cached article is returned at once and counted in
            // ArticleCacheStats[0]. None of the loading below, nor the TempIdTable reset, happens
            // in that case.
            if (repStorage.UseCatalogueCache)
            {
                if (repStorage.ArticleCache.ContainsKey(nodeID))
                {
                    repStorage.ArticleCacheStats[0]++;
                    return (Article)repStorage.ArticleCache.GetItem(nodeID);
                }
            }

            // Emptied before any geometry is loaded so that the parent wiring at the end sees only
            // this article's entries.
            repStorage.TempIdTable = new Dictionary<Geometry, object>();

            Article result = new Article {ID = nodeID};
            // Status, information and language-dependent information are read with the transaction
            // flag true.
            result.Status = GetArticleStatus(nodeID, true);
            result.Infos = structureRepository.GetInformationList(nodeID, true);
            result.LangDepInfos = structureRepository.GetLanguageDependentInformationList(nodeID, langID, true);
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("ArticleTableName", OleDbType.Integer, 0),
                new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID)
            };
            // Same Article lookup as in GetLdcInformation, run with the transaction flag true.
            DataTable tblArticleInfos = ExecuteDBQuery("SELECT Article.ID AS ArticleID, Article.InternalIdentifier, Article.TimeStamp, Article.Manufacturer, Article.LastModified\r\n" +
            "                FROM Node INNER JOIN (Article INNER JOIN Link ON Article.ID = Link.ChildID) ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)\r\n" +
            "                WHERE Link.ChildTableNameID=[ArticleTableName:] AND Node.ID=[NodeID:]", queryParams, true);
            // Without an Article link, the result keeps its defaults for ArticleInfoID,
            // identifier, dates and manufacturer.
            if (tblArticleInfos.Rows.Count > 0)
            {
                result.ArticleInfoID = Convert.ToInt32(tblArticleInfos.Rows[0]["ArticleID"]);
                result.InternalIdentifier = (string)tblArticleInfos.Rows[0]["InternalIdentifier"]; 
                DateTime creationDate;
                // Same fallbacks as in GetLdcInformation: unreadable TimeStamp or null
                // LastModified become the current UTC time.
                result.TimeStamp = DateTime.TryParse(tblArticleInfos.Rows[0]["TimeStamp"] as string, out creationDate) ? creationDate : DateTime.UtcNow;
                if (tblArticleInfos.Rows[0]["LastModified"] is DBNull)
                {
                    result.LastModified = DateTime.UtcNow;
                }
                else
                {
                    result.LastModified = Convert.ToDateTime(tblArticleInfos.Rows[0]["LastModified"]);
                }
                result.Manufacturer = (string)tblArticleInfos.Rows[0]["Manufacturer"];
            }
            // Geometry, combination and optional lists are loaded before the parent wiring, which
            // relies on the TempIdTable entries these loads leave.
            result.Geometries = geometryRepository.GetGeometryList(nodeID, langID, true);
            result.GeometryCombis = geometryRepository.GetGeometryCombiList(nodeID, langID, true);
            result.GeometryCombiOptionals = geometryRepository.GetGeometryCombiOptionalList(nodeID, langID, true);
            result.GeometryOptionals = geometryRepository.GetGeometryOptionalList(nodeID, langID, true);
            // Type-9 sub-nodes supply the mounting, and only the first is used. Any exception
            // while loading it leaves MountingNode null instead of failing the whole load; an
            // exception from GetSubNodes itself is outside the try and still propagates.
            List<Node> mountingNodes = structureRepository.GetSubNodes(nodeID, 9, true);
            try
            {
                if (mountingNodes.Count > 0)
                {
                    result.MountingNode = mountingRepository.GetMounting(mountingNodes[0].Id, langID, true);
                }
                else
                {
                    result.MountingNode = null;
                }
            }
            catch
            {
                result.MountingNode = null;
            }
            // Type-11 sub-nodes supply the optional mounting, with the same first-only rule and
            // the same swallow-to-null handling as the mounting above.
            List<Node> mountingOptionalsNodes = structureRepository.GetSubNodes(nodeID, 11, true);
            try
            {
                if (mountingOptionalsNodes.Count > 0)
                {
                    result.MountingOptionalsNode = mountingRepository.GetMountingOptionals(mountingOptionalsNodes[0].Id, langID, true);
                }
                else
                {
                    result.MountingOptionalsNode = null;
                }
            }
            catch
            {
                result.MountingOptionalsNode = null;
            }
            // Files are loaded in every mode, including when ForUldUsageOnly is set.
            result.Files = fileRepository.GetFileList(nodeID, true);
            // When ForUldUsageOnly is set, groups, search applications, design categories and
            // regions stay at whatever the new Article starts with.
            if (!repStorage.ForUldUsageOnly)
            {
                // Groups and design categories are marked LinkOnly so that saving this article
                // through SaveSimpleLuminaire links them rather than throwing.
                result.Groups = groupRepository.GetNodeGroupList(nodeID, langID, true);
                foreach (Group group in result.Groups)
                {
                    group.LinkOnly = true;
                }
                result.LUMSearchApplications = lumSearchRepository.GetNodeLUMsearchApplicationList(nodeID, langID, true);

                result.DesignCategories = designCategoryRepository.GetDesignCategoryList(nodeID, langID, true);
                foreach (DesignCategory designCategory in result.DesignCategories)
                {
                    designCategory.LinkOnly = true;
                }

                // Regions are the type-33 sub-nodes, each loaded by ID through RegionRepository;
                // ClearAssignedRegions removes links of the same type.
                result.Regions = structureRepository.GetSubNodes(nodeID, 33, true)
					.Select(x => regions.GetById(x.Id)).ToList();
            }
            //Zuordnung Geometrie - Information Photometrie (Licht/LDC) -> ParentGeometry verknüpfen
            foreach (Geometry geo in repStorage.TempIdTable.Keys)
            {
                // Same parent wiring as in GetLdcInformation, using the int parent IDs left in
                // TempIdTable by the geometry loads.
                if (repStorage.TempIdTable[geo] != null && repStorage.TempIdTable[geo] is int)
                {
                    int parentGuid = (int)repStorage.TempIdTable[geo];
                    if (parentGuid == -1)
                    {
                        throw new NotSupportedException("ParentID of geometry with ID " + geo.ID + " must not be -1");
                    }
                    Geometry parentGeo = null;
                    foreach (Geometry g in repStorage.TempIdTable.Keys)
                    {
                        if (g.ID == parentGuid)
                        {
                            parentGeo = g;
                            break;
                        }
                    }
                    if (parentGeo == null)
                    {
                        throw new NotSupportedException("Unable to locate parent geometry in current article.");
                    }
                    geo.Parent = parentGeo;
                }
            }
            // Only a freshly loaded article reaches this point, so ArticleCacheStats[1] counts
            // loads added to the cache. The article is cached whatever flags were set during its
            // load, so a later hit may return one built with ForUldUsageOnly or
            // ForSearchTableBuilderOnly set.
            if (repStorage.UseCatalogueCache)
            {
                repStorage.ArticleCacheStats[1]++;
                repStorage.ArticleCache.Add(nodeID, result);
            }
            return result;
        }

        /// <summary>
        /// Returns the GUIShapeID from a LuminaireTypeInformation Item which has the given Shape3DDX value.
        /// </summary>
        /// <param name="dxShape3DID">The given Shape3DDX.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public int GetGUIShapeID(int dxShape3DID, bool transaction)
        {
            // -1 is returned when no LuminaireTypeInformation row has this Shape3D value.
            int guiShapeID = -1;
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("dxShape3DID", OleDbType.Integer, dxShape3DID)
            };
            // DISTINCT can still leave several GUIShapeIDs for one Shape3D value; only the first
            // returned row is used.
            DataTable tblLuminaireTypeInformation = ExecuteDBQuery("SELECT DISTINCT LuminaireTypeInformation.GUIShapeID\r\n" +
            "                                 FROM LuminaireTypeInformation\r\n" +
            "                                 WHERE LuminaireTypeInformation.Shape3D=[dxShape3DID:]", queryParams, transaction);

            if (tblLuminaireTypeInformation.Rows.Count > 0)
            {
                guiShapeID = Convert.ToInt32(tblLuminaireTypeInformation.Rows[0]["GUIShapeID"]);
            }
            return guiShapeID;
        }

        /// <summary>
        /// Returns the Image with given ID.
        /// </summary>
        /// <param name="pictureID">The givien ID.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        /// <returns><see cref="Image"/></returns>
        public Image GetLuminairePicture(int pictureID, bool transaction)
        {
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("pictureID", OleDbType.Integer, pictureID)
            };

            // BinaryContent is cast directly to byte[]; a null value in that column would fail the
            // cast.
            DataTable tblPicture = ExecuteDBQuery("SELECT BinaryContent FROM LuminairePictures WHERE ID=[pictureID:]", queryParams, transaction);
            byte[] bitmapData;
            if (tblPicture.Rows.Count > 0)
            {
                bitmapData = (byte[]) tblPicture.Rows[0]["BinaryContent"];
            }
            else
            {
                // null means no picture has this ID.
                return null;
            }
            // The MemoryStream is not disposed here, because Image.FromStream needs its stream to
            // stay open for as long as the Image is used.
            return Image.FromStream(new MemoryStream(bitmapData));
        }

        /// <summary>
        /// Returns a list of ArticleIDs by a given Group Node ID.
        /// </summary>
        /// <param name="groupNodeID">ID of Group Node.</param>
        /// <param name="transaction"><c>true</c> for transaction context.</param>
        public List<int> GetLuminaireIDsByGroupNode(int groupNodeID, bool transaction)
        {
            List<int> result = new List<int>();
            OleDatabaseCommandParameterCollection queryParams = new OleDatabaseCommandParameterCollection
            {
                new OleDatabaseCommandParameter("GroupNodeID", OleDbType.Integer, groupNodeID),
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, Structure.FixedTables._NodeType.Article)
            };
            // Reads NodeLink rows that have the group node as child and an article-type node as
            // parent; DISTINCT removes duplicate links between the same pair.
            DataTable tbl = ExecuteDBQuery("SELECT DISTINCT Node.ID FROM (NodeLink INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN Node AS Node_1 ON NodeLink.ChildID = Node_1.ID WHERE Node_1.ID=[GroupNodeID:] AND Node.NodeTypeID=[NodeTypeID:]", queryParams, transaction);
            int count = tbl.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                int id = Convert.ToInt32(tbl.Rows[i]["ID"]);
                result.Add(id);
            }
            return result;
        }

        /// <summary>
        /// Retrieves the name of the Manufacturer from the license key
        /// </summary>
        public string GetManufacturerName()
        {
            // The name comes from the stored LicenseKey option through ToolLicense.GetLicensee,
            // not from any table in the database.
            string manufacturerName = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey"));

            return manufacturerName;
        }
    }
}
