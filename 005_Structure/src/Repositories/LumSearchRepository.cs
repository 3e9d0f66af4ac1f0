/*
 * Persists and reads LUMsearch applications. Each application is a node linked under the LUMsearch
 * application pool top node, and it holds Information, LanguageDependentInformation and File
 * content through link rows that keep each item's sort number. Saving, deleting and article
 * assignment all work through StructureRepository and FileRepository, which are resolved from the
 * locator. Content is matched against existing rows, so an equal row already in the database is
 * linked again instead of being written a second time. Reading rebuilds an application from its
 * link lists, optionally through the object cache in RepositoryStorage.
 * GetLUMseachApplicationsAsAssignmentList yields LanguageDependentInformation placeholders whose
 * Tag holds the application node id, and SaveLUMsearchApplicationForArticle turns these back into
 * node links.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure.LUMsearchManufFeatures.Container;
using DBI;

namespace Structure.Repositories
{
    /// <summary>
    /// Every public method resolves its collaborators through Locator at call time, so
    /// StructureRepository, FileRepository, ArticleRepository and RepositoryStorage must be
    /// registered with the locator before these methods run.
    /// </summary>
    internal class LumSearchRepository : DataRepository
    {
        public LumSearchRepository(DBI.DBI dbi) : base(dbi)
        {
        }
        /// <summary>
        /// Writes a LUMsearchApplication and all it's contents to the database
        /// </summary>
        public int SaveLUMsearchApplication(LUMsearchApplication lumsearchApplication, bool newApplication, bool transaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            var fileRepository = Locator.Resolve<FileRepository>();
            // Only an empty UpdateGUID is replaced; a null one is kept as it is. The GUID is
            // assigned before the branch, so new and updated applications both get one.
            if (lumsearchApplication.UpdateGUID == string.Empty)
                lumsearchApplication.UpdateGUID = Guid.NewGuid().ToString();
            // New application: a fresh node is created and every content item is attached to it.
            // Any exception inside the try, including the ones thrown on purpose below, rolls back
            // when transaction is true and turns into a return value of -1.
            if (newApplication)
            {
                //if content contains a predefined LS application name information already in the DB, change this to a unique string
                if (transaction)
                    BeginTransaction();
                try
                {
                    // Only the first Information that passes the DialDefined and type test below
                    // is examined, because the loop breaks after it whether or not its content is
                    // changed. This type test has no LanguageDependentInformation exclusion,
                    // unlike the save loop further down.
                    foreach (NumberedObject numberedObject in lumsearchApplication.ContentList)
                    {
                        if (numberedObject.Content is Information)
                        {
                            Information laInformation = (Information)numberedObject.Content;
                            if (laInformation.DialDefined == 1 && laInformation.InformationTypeID == 25)
                            {
                                //change name and exit loop
                                if (structureRepository.CheckInformationInDB(laInformation, true) == -1)
                                    //Application name is not in DB yet, keep this name
                                    break;
                                // The name already exists in the database, so it is replaced by a
                                // new GUID string before the content is saved, and this
                                // application does not reuse that name.
                                laInformation.Content = Guid.NewGuid().ToString();
                                break;
                            }
                        }
                    }

                    //create new application node as direct child of the LUMsearch application pool
                    int nodeIDNewLumSearchApplication = structureRepository.CreateNewNode((int)StructureEnums.NodeTypes.LUMSEARCHAPPLICATION, (int)StructureEnums.NodeSubTypes.LUMSEARCHAPPLICATION, string.Empty, true);
                    // A result of -1 from CreateNewNode means no node was made. Throwing sends
                    // control to the catch, which rolls back and returns -1.
                    if (nodeIDNewLumSearchApplication == -1)
                        throw new Exception();
                    // Hangs the new node under the pool top node. The pool enum value is cast to
                    // int and used directly as a node id.
                    Locator.Resolve<StructureRepository>().CreateLink((int)StructureEnums.TopNode.LumSearchApplicationPool, StructureEnums.TableNames.Node, nodeIDNewLumSearchApplication, StructureEnums.TableNames.Node);

                    //save content
                    foreach (NumberedObject numberedObject in lumsearchApplication.ContentList)
                    {
                        // SortNo is carried onto each link row, and the WithSortNo readers use it
                        // to bring the content order back when the application is read again.
                        int currentSortNo = numberedObject.SortNo;
                        // The LanguageDependentInformation exclusion is needed because those
                        // objects also pass the Information type test; the next branch handles
                        // them.
                        if (numberedObject.Content is Information && !(numberedObject.Content is LanguageDependentInformation))
                        {
                            Information information = (Information)numberedObject.Content;
                            int idInfo = structureRepository.CheckInformationInDB(information, true);
                            // A result of -1 means no matching row exists: a new id is reserved,
                            // written onto the object, saved and then linked. Otherwise the
                            // existing row id is linked, so equal content is shared between nodes
                            // rather than duplicated.
                            if (idInfo == -1)
                            {
                                //new content
                                int newInfoID = Locator.Resolve<StructureRepository>().GetNextFreeId("Information", true);
                                information.ID = newInfoID;
                                structureRepository.SaveInformation(information);
                                //Create link
                                structureRepository.CreateLinkIfNotExists(nodeIDNewLumSearchApplication, StructureEnums.TableNames.Node, information.ID, StructureEnums.TableNames.Information, currentSortNo);
                            }
                            else
                            {
                                //Old content: Create new link between new node and informationen node
                                structureRepository.CreateLinkIfNotExists(nodeIDNewLumSearchApplication, StructureEnums.TableNames.Node, idInfo, StructureEnums.TableNames.Information, currentSortNo);
                            }
                        }
                        else if (numberedObject.Content is LanguageDependentInformation)
                        {
                            LanguageDependentInformation languageDependentInformation = (LanguageDependentInformation)numberedObject.Content;
                            // A blank TypeName becomes "0" before the existence check, so the
                            // lookup and the link both see the same value. For example, a TypeName
                            // of " " is stored as "0".
                            if (string.IsNullOrWhiteSpace(languageDependentInformation.TypeName))
                                languageDependentInformation.TypeName = "0";
                            int idInfoLD = structureRepository.CheckLanguageDependentInformationInDB(languageDependentInformation, true);
                            if (idInfoLD == -1)
                            {
                                //new content
                                int newInfoLDID = Locator.Resolve<StructureRepository>().GetNextFreeId("LanguageDependentInfo", true);
                                languageDependentInformation.ID = newInfoLDID;
                                structureRepository.SaveLanguageDependentInformation(languageDependentInformation);
                                //Create link
                                structureRepository.CreateLinkIfNotExists(nodeIDNewLumSearchApplication, StructureEnums.TableNames.Node, languageDependentInformation.ID, StructureEnums.TableNames.LanguageDependentInfo, currentSortNo, languageDependentInformation.TypeName);
                            }
                            else
                            {
                                //Old content: Create new link between new Information node and informationen node
                                structureRepository.CreateLinkIfNotExists(nodeIDNewLumSearchApplication, StructureEnums.TableNames.Node, idInfoLD, StructureEnums.TableNames.LanguageDependentInfo, currentSortNo, languageDependentInformation.TypeName);
                            }
                        }
                        else if (numberedObject.Content is File)
                        {
                            File file = (File)numberedObject.Content;
                            // Files are nodes themselves, so the returned id is linked with the
                            // Node table on both ends. A result of -1 from SaveFile aborts the
                            // whole save through the catch.
                            int idFile = fileRepository.SaveFile(file, true);
                            if (idFile == -1)
                                throw new Exception("File not saved");
                            structureRepository.CreateLink(nodeIDNewLumSearchApplication, StructureEnums.TableNames.Node, idFile, StructureEnums.TableNames.Node, currentSortNo);
                        }
                        else
                        {
                            // Content that is neither Information nor File aborts the save, so a
                            // single unsupported item makes the method return -1.
                            throw new Exception("Type unknown");
                        }
                    }
                    // The commit happens only after every item is stored. With transaction false
                    // the catch has nothing to roll back, so rows written before a failure remain.
                    if (transaction)
                        EndTransaction();
                    return nodeIDNewLumSearchApplication;
                }
                catch
                {
                    if (transaction)
                        RollBackTransaction();
                    return -1;
                }
            }
            //update application
            if (transaction)
                BeginTransaction();
            try
            {
                //Delete file nodes
                foreach (int fileNodeId in fileRepository.GetFileNodeIDList(lumsearchApplication.ID, true))
                {
                    // Each file node is torn down completely: its links, info links,
                    // language-dependent info links and node links are removed, then the node
                    // itself. This is done because the content loop below saves every file again.
                    structureRepository.DeleteLinks(fileNodeId, true);
                    structureRepository.DeleteAllInfoLinks(fileNodeId, true);
                    structureRepository.DeleteAllLangDepInfoLinks(fileNodeId, true);
                    structureRepository.DeleteAllNodeLinks(fileNodeId, true);
                    structureRepository.DeleteNode(fileNodeId, true);
                }
                //Delete info nodes
                structureRepository.DeleteAllInfoLinks(lumsearchApplication.ID, true);
                // Clearing all links of the application node makes the ContentList passed in
                // replace the stored content entirely, and items missing from it are no longer
                // attached after the save. The Information and LanguageDependentInformation rows
                // themselves are only unlinked, not deleted.
                structureRepository.DeleteAllLangDepInfoLinks(lumsearchApplication.ID, true);
                structureRepository.DeleteAllNodeLinks(lumsearchApplication.ID, true);

                //Save new info nodes
                int idInNodeLumSearchApplication = lumsearchApplication.ID;
                foreach (NumberedObject numberedObject in lumsearchApplication.ContentList)
                {
                    int currentSortNo = numberedObject.SortNo;
                    if (numberedObject.Content is Information && !(numberedObject.Content is LanguageDependentInformation))
                    {
                        Information information = (Information)numberedObject.Content;
                        int idInfo = structureRepository.CheckInformationInDB(information, true);
                        if (idInfo == -1)
                        {
                            //new content
                            int newInfoId = Locator.Resolve<StructureRepository>().GetNextFreeId("Information", true);
                            information.ID = newInfoId;
                            structureRepository.SaveInformation(information);
                            Locator.Resolve<StructureRepository>().CreateLinkIfNotExists(idInNodeLumSearchApplication, StructureEnums.TableNames.Node, information.ID, StructureEnums.TableNames.Information, currentSortNo);
                        }
                        else
                        {
                            //Old content: Create new link between new node and informationen node
                            Locator.Resolve<StructureRepository>().CreateLinkIfNotExists(idInNodeLumSearchApplication, StructureEnums.TableNames.Node, idInfo, StructureEnums.TableNames.Information, currentSortNo);
                        }
                    }
                    else if (numberedObject.Content is LanguageDependentInformation)
                    {
                        LanguageDependentInformation languageDependentInformation = (LanguageDependentInformation)numberedObject.Content;
                        if (string.IsNullOrWhiteSpace(languageDependentInformation.TypeName))
                            languageDependentInformation.TypeName = "0";
                        int idInfoLD = structureRepository.CheckLanguageDependentInformationInDB(languageDependentInformation, true);
                        if (idInfoLD == -1)
                        {
                            //new content
                            int newInfoLDId = Locator.Resolve<StructureRepository>().GetNextFreeId("LanguageDependentInfo", true);
                            languageDependentInformation.ID = newInfoLDId;
                            structureRepository.SaveLanguageDependentInformation(languageDependentInformation);
                            //Create link
                            structureRepository.CreateLinkIfNotExists(idInNodeLumSearchApplication, StructureEnums.TableNames.Node, languageDependentInformation.ID, StructureEnums.TableNames.LanguageDependentInfo, currentSortNo, languageDependentInformation.TypeName);
                        }
                        else
                        {
                            //Old content: Create new link between new Information node and informationen node
                            structureRepository.CreateLinkIfNotExists(idInNodeLumSearchApplication, StructureEnums.TableNames.Node, idInfoLD, StructureEnums.TableNames.LanguageDependentInfo, currentSortNo, languageDependentInformation.TypeName);
                        }
                    }
                    else if (numberedObject.Content is File)
                    {
                        File file = (File)numberedObject.Content;
                        // The file node this ID pointed to was deleted above, so the ID is reset
                        // to -1 before SaveFile instead of passing a stale id.
                        file.ID = -1;
                        int idFile = fileRepository.SaveFile(file, true);
                        if (idFile == -1)
                            throw new Exception("File not saved");
                        structureRepository.CreateLink(idInNodeLumSearchApplication, StructureEnums.TableNames.Node, idFile, StructureEnums.TableNames.Node, currentSortNo);
                    }
                    else
                    {
                        throw new Exception("Type unknown");
                    }
                }
                if (transaction)
                    EndTransaction();
                // Returns the unchanged node id on success, or -1 from the catch, which matches
                // the new-application path.
                return idInNodeLumSearchApplication;
            }
            catch
            {
                if (transaction)
                    RollBackTransaction();
                return -1;
            }
        }
        /// <summary>
        /// Deletes the LUMsearchApplication
        /// </summary>
        public bool DeleteLUMsearchApplication(int nodeID, bool removeLinks)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            // Always opens its own transaction, unlike the save method, so the whole delete
            // commits or rolls back as one unit.
            BeginTransaction();
            try
            {
                // Sub nodes are read before DeleteSubNodes runs, because the file nodes among them
                // are still needed afterwards to remove their remaining links.
                List<Node> subnodes = structureRepository.GetSubNodes(nodeID, true);
                structureRepository.DeleteSubNodes(nodeID, true);
                structureRepository.DeleteLinks(nodeID, true);
                structureRepository.DeleteAllNodeLinks(nodeID, true);
                structureRepository.DeleteAllLangDepInfoLinks(nodeID, true);
                structureRepository.DeleteNode(nodeID, true);
                structureRepository.DeleteLink((int)StructureEnums.TopNode.LumSearchApplicationPool, nodeID, StructureEnums.TableNames.Node, true);
                foreach (var node in subnodes.Where(n => n.Type == StructureEnums.NodeTypes.FILE && n.SubType == StructureEnums.NodeSubTypes.LUMSEARCHAPPLICATIONFILE)) //delete all links of all files to exclude any linked articles/lightproductallocationnodes
                {
                    structureRepository.DeleteLinks(node.Id, true);
                }
                // When removeLinks is true, DeleteNodeLinks also runs for the application node;
                // every other step runs regardless of this flag.
                if (removeLinks)
                    structureRepository.DeleteNodeLinks(nodeID, true);
                EndTransaction();
                return true;
            }
            catch (Exception)
            {
                // Any failure rolls back all of the steps above and is reported only as false; the
                // exception itself is discarded.
                RollBackTransaction();
                return false;
            }
        }
        /// <summary>
        /// Adds Lumsearch applications contained as ldi to the article
        /// </summary>
        public void SaveLUMsearchApplicationForArticle(Article luminaire, bool transaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            // Collects the node ids of applications found through tagged LDI entries; the second
            // loop consults this list.
            var foundLdiForLsApplication = new List<int>();
            foreach (LanguageDependentInformation currentLanguageDependentInformation in luminaire.LangDepInfos)
            {
                // Assigned applications arrive as LanguageDependentInformation entries of the
                // LUMSEARCHAPPLICATION type. Their Tag is the int array built by
                // GetLUMseachApplicationsAsAssignmentList, with the application node id at index
                // 0. For example, a Tag of {812, subtype} links the article node to node 812.
                if (currentLanguageDependentInformation.InformationTypeID == (int)StructureEnums.FileTypes.LUMSEARCHAPPLICATION)
                {
                    int[] tagHint = currentLanguageDependentInformation.Tag as int[];

                    // Entries without an int[] Tag are left untouched. A tagged entry becomes a
                    // direct node link from the article to the application, and the article's link
                    // to the LDI row is removed, so the article keeps the node link instead of the
                    // LDI link.
                    if (tagHint != null)
                    {
                        foundLdiForLsApplication.Add(tagHint[0]);
                        structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, tagHint[0], StructureEnums.TableNames.Node);
                        structureRepository.DeleteLink(luminaire.ID, StructureEnums.TableNames.Node, currentLanguageDependentInformation.ID, StructureEnums.TableNames.LanguageDependentInfo, transaction);
                    }
                }
            }

            // A second pass handles applications whose ID is still -1. Each one is resolved by
            // name: the article is linked to every assignment entry for langID 0 whose Content
            // equals the application's NameString. The assignment list is queried again for each
            // such application.
            foreach (var application in luminaire.LUMSearchApplications.Where(application => application.ID == -1 && !foundLdiForLsApplication.Contains(application.ID)))
            {
                GetLUMseachApplicationsAsAssignmentList(0, transaction).Where(ldi => ldi.DialDefined == (int) StructureEnums.DialDefined.DIALDEFINED &&
                                                                                     ldi.InformationTypeID == (int) StructureEnums.FileTypes.LUMSEARCHAPPLICATION &&
                                                                                     application.NameString == ldi.Content).ToList().ForEach(ldi =>
                {
                    // The matched entry's Tag holds the application node id at index 0, as set in
                    // GetLUMseachApplicationsAsAssignmentList.
                    int[] tagHint = ldi.Tag as int[];
                    if (tagHint != null)
                        structureRepository.CreateLinkIfNotExists(luminaire.ID, StructureEnums.TableNames.Node, tagHint[0], StructureEnums.TableNames.Node);
                });
            }
        }
        /// <summary>
        /// Reads all LUMsearchApllications of a node
        /// </summary>
        public List<LUMsearchApplication> GetNodeLUMsearchApplicationList(int nodeID, int langID, bool transaction)
        {
            var repositoryStorage = Locator.Resolve<RepositoryStorage>();
            var lumsearchApplicationList = new List<LUMsearchApplication>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> oleDBCommandParameterCollectionArticle = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var oleDBCommandParameterNodeID = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            var oleDBCommandParameterNodeType = new OleDatabaseCommandParameter("NodeTypeLUMsearchApplication", OleDbType.Integer, (int)StructureEnums.NodeTypes.LUMSEARCHAPPLICATION);
            oleDBCommandParameterCollectionArticle.Add(oleDBCommandParameterNodeID);
            oleDBCommandParameterCollectionArticle.Add(oleDBCommandParameterNodeType);
            // Finds the children of nodeID through NodeLink whose node type is
            // LUMSEARCHAPPLICATION. The bracketed placeholders name the parameters added above.
            System.Data.DataTable nodeTable = ExecuteDBQuery(@"SELECT LUMsearchApplicationNode.ID AS LUMsearchApplicationNodeID
            FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS LUMsearchApplicationNode ON NodeLink.ChildID = LUMsearchApplicationNode.ID
            WHERE Node.ID=[NodeID:] AND LUMsearchApplicationNode.NodeTypeID=[NodeTypeLUMsearchApplication:]", oleDBCommandParameterCollectionArticle, transaction);
            int numRows = nodeTable.Rows.Count;
            for (int row = 0; row < numRows; row++)
            {
                int idCurrentLUMsearchApplicationNode = Convert.ToInt32(nodeTable.Rows[row]["LUMsearchApplicationNodeID"]);
                LUMsearchApplication readLumsearchApplication;
                //Use cache?
                if (repositoryStorage.UseCatalogueCache)
                {
                    // The cache is keyed by node id alone. While UseCatalogueCache is on, a later
                    // call with a different langID gets the object that was first loaded for
                    // whatever language came first. ObjectCacheStats[0] counts hits and
                    // ObjectCacheStats[1] counts misses.
                    if (repositoryStorage.ObjectCache.ContainsKey(idCurrentLUMsearchApplicationNode))
                    {
                        repositoryStorage.ObjectCacheStats[0] += 1;
                        readLumsearchApplication = (LUMsearchApplication)repositoryStorage.ObjectCache.GetItem(idCurrentLUMsearchApplicationNode);
                    }
                    else
                    {
                        repositoryStorage.ObjectCacheStats[1] += 1;
                        readLumsearchApplication = GetLUMseachApplication(idCurrentLUMsearchApplicationNode, langID, transaction);
                        // A missing node makes GetLUMseachApplication return null, and that null
                        // is cached and added to the result list as well.
                        repositoryStorage.ObjectCache.Add(idCurrentLUMsearchApplicationNode, readLumsearchApplication);
                    }
                }
                else
                {
                    readLumsearchApplication = GetLUMseachApplication(idCurrentLUMsearchApplicationNode, langID, transaction);
                }
                lumsearchApplicationList.Add(readLumsearchApplication);
            }
            return lumsearchApplicationList;
        }
        /// <summary>
        /// Reads the content of a LUMsearchApplication
        /// </summary>
        public LUMsearchApplication GetLUMseachApplication(int applicationNodeID, int langID, bool transaction)
        {
            LUMsearchApplication lumsearchApplication = new LUMsearchApplication();
            var structureRepository = Locator.Resolve<StructureRepository>();
            var fileRepository = Locator.Resolve<FileRepository>();
            var repositoryStorage = Locator.Resolve<RepositoryStorage>();

            int nodeSubTypeID;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> oleDBCommandParameterCollectionArticle = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var oleDBCommandParameterNodeID = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, applicationNodeID);
            oleDBCommandParameterCollectionArticle.Add(oleDBCommandParameterNodeID);
            // Only the sub type is read from the node row. The node type is set to
            // LUMSEARCHAPPLICATION below without being checked against the database.
            System.Data.DataTable nodeTable = ExecuteDBQuery(@"SELECT Node.NodeSubTypeID
            FROM Node
            WHERE Node.ID=[NodeID:]", oleDBCommandParameterCollectionArticle, transaction);
            if (nodeTable.Rows.Count > 0)
            {
                // This unboxing cast needs NodeSubTypeID to come back as Int32, unlike the
                // Convert.ToInt32 reads used elsewhere in this class.
                nodeSubTypeID = (int)nodeTable.Rows[0]["NodeSubTypeID"];
            }
            else
            {
                // When no node row exists for this id, null is returned instead of an empty
                // application.
                return null;
            }

            lumsearchApplication.NodeType = (int)StructureEnums.NodeTypes.LUMSEARCHAPPLICATION;
            lumsearchApplication.ID = applicationNodeID;
            lumsearchApplication.NodeSubType = nodeSubTypeID;
            // The lists are fetched together with their sort numbers. ContentList is filled with
            // language-dependent infos first, then infos, then files, and is not sorted here, so
            // any caller that needs the stored order must sort by SortNo.
            List<NumberedObject> languageDependentInformation = structureRepository.GetLanguageDependentInformationListWithSortNo(applicationNodeID, langID, transaction);
            List<NumberedObject> information = structureRepository.GetInformationListWithSortNo(applicationNodeID, transaction);
            //Use Cache?
            List<NumberedObject> fileList;
            if (!repositoryStorage.UseFileContentCache)
            {
                fileList = fileRepository.GetFileListWithSortNoUsingCache(applicationNodeID, transaction);
            }
            else
            {
                fileList = fileRepository.GetFileListWithSortNoUsingCache(applicationNodeID, transaction);
            }
            //merge all nodes into the content list
            lumsearchApplication.ContentList.AddRange(languageDependentInformation);
            lumsearchApplication.ContentList.AddRange(information);
            lumsearchApplication.ContentList.AddRange(fileList);

            return lumsearchApplication;
        }
        /// <summary>
        /// Returns all LUMsearchApplication as assigment list
        /// </summary>
        public List<LanguageDependentInformation> GetLUMseachApplicationsAsAssignmentList(int langID, bool transaction)
        {
            var lumSearchApplications = new List<LanguageDependentInformation>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> allLUMsearchApplicationsParameterCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var allLUMsearchApplicationsParameterNodeType = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.LUMSEARCHAPPLICATION);
            var allLUMsearchApplicationsParameterNodeSubType = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, StructureEnums.NodeSubTypes.LUMSEARCHAPPLICATION);
            var allLUMsearchApplicationsParameterNodeLanguageID = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            var allLUMsearchApplicationsParameterNodeLanguageDependentInfoType = new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, (int)StructureEnums.FileTypes.LUMSEARCHAPPLICATION);
            allLUMsearchApplicationsParameterCollection.Add(allLUMsearchApplicationsParameterNodeType);
            allLUMsearchApplicationsParameterCollection.Add(allLUMsearchApplicationsParameterNodeSubType);
            allLUMsearchApplicationsParameterCollection.Add(allLUMsearchApplicationsParameterNodeLanguageID);
            allLUMsearchApplicationsParameterCollection.Add(allLUMsearchApplicationsParameterNodeLanguageDependentInfoType);
            // Selects every LUMSEARCHAPPLICATION node of that sub type together with its
            // DialDefined LDI of the given language and type. Content is cut to 65000 characters
            // with Left. Used is the node's parent link count minus one, so three NodeLink parents
            // give 2. Because NodeLink is inner joined on ChildID, a node with no parent link is
            // not returned at all.
            System.Data.DataTable ldInfoTable = ExecuteDBQuery(@"SELECT Node.ID AS NodeID, LanguageDependentInfo.ID AS LangDepInfoID, Left(LanguageDependentInfo.Content,65000) AS Content, Count(NodeLink.ParentID)-1 AS Used
            FROM ((LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
            GROUP BY Node.ID, LanguageDependentInfo.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageID, LanguageDependentInfo.LanguageDependentInfoTypeID
            HAVING ((Node.NodeTypeID=[NodeTypeID:]) AND (Node.NodeSubTypeID=[NodeSubTypeID:]) AND (LanguageDependentInfo.DialDefined=1) AND (LanguageDependentInfo.LanguageID=[LangID:]) AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:])", allLUMsearchApplicationsParameterCollection, transaction);
            int numRows = ldInfoTable.Rows.Count;
            for (int row = 0; row < numRows; row++)
            {
                int id = Convert.ToInt32(ldInfoTable.Rows[row]["LangDepInfoID"]);
                string content = (string)ldInfoTable.Rows[row]["Content"];
                int nodeID = Convert.ToInt32(ldInfoTable.Rows[row]["NodeID"]);
                int nodeSubType = (int)StructureEnums.NodeSubTypes.LUMSEARCHAPPLICATION;
                // The Tag carries {node id, sub type}, and SaveLUMsearchApplicationForArticle
                // reads index 0 back as the application node to link.
                var tagHint = new[] { nodeID, nodeSubType };
                // Each entry is a placeholder LDI that names the application by its content. Its
                // ID is the LDI row id, not the node id.
                lumSearchApplications.Add(new LanguageDependentInformation() { ID = id, Content = content, LangID = langID, InformationTypeID = (int)StructureEnums.FileTypes.LUMSEARCHAPPLICATION, DialDefined = (int)StructureEnums.DialDefined.DIALDEFINED, Tag = tagHint });
            }
            return lumSearchApplications;
        }
        /// <summary>
        /// Read complete Article Data Table for LUMSearch Application Import
        /// </summary>
        public System.Data.DataTable GetLuminaireTableForLumSearchImport(bool removeUnusedArticles, bool useTransaction)
        {
            var articleRepository = Locator.Resolve<ArticleRepository>();
            var structureRepository = Locator.Resolve<StructureRepository>();
            // Probe used to find the nodes that carry the DialDefined INDICATORDEFAULTARTICLE
            // information whose content is true.ToString(), which is "True".
            var indicatorDefault = new Information {InformationTypeID = (int) StructureEnums.FileTypes.INDICATORDEFAULTARTICLE, DialDefined = (int) StructureEnums.DialDefined.DIALDEFINED, Content = true.ToString()};
            List<int> linkedLuminaireNodes = structureRepository.GetNodeIdsWithInformation(indicatorDefault, useTransaction);

            // OBSOLETE is passed to GetLuminaireTableWithoutStatus, and a bool UseInLumSearch
            // column is then appended to the returned table.
            var luminaireData = articleRepository.GetLuminaireTableWithoutStatus(StructureEnums.ArticleStatus.OBSOLETE, useTransaction);
            luminaireData.Columns.Add("UseInLumSearch", typeof(bool));
            // Walks the rows from the end, so RemoveAt does not shift the indexes still to be
            // visited.
            for (int row = luminaireData.Rows.Count - 1; row >= 0; row--)
            {
                // Rows without an article node are dropped, since there is no node id to test
                // against the list.
                if (luminaireData.Rows[row]["ArticleNodeID"] == DBNull.Value)
                {
                    luminaireData.Rows.RemoveAt(row);
                }
                else
                {
                    // This unboxing cast needs ArticleNodeID to be Int32. An article carrying the
                    // indicator is marked false. For example, if node 40 is in
                    // linkedLuminaireNodes, its row gets false and is removed when
                    // removeUnusedArticles is true; other rows get true and stay.
                    bool useInLumSearch = !linkedLuminaireNodes.Contains((int)luminaireData.Rows[row]["ArticleNodeID"]);
                    luminaireData.Rows[row]["UseInLumSearch"] = useInLumSearch;
                    if (removeUnusedArticles && !useInLumSearch)
                        luminaireData.Rows.RemoveAt(row);
                }
            }
            return luminaireData;
        }
    }
}
