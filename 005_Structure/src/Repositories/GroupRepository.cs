/*
 * Reads and writes group nodes in an OLE DB database. Queries with named, bracketed parameters
 * return group nodes of a given subtype together with their language-dependent text. Whole Group
 * objects are built from the information, language-dependent information and file lists linked to
 * a node. Saving and deleting run inside a transaction begun on this repository, and
 * StructureRepository and FileRepository calls inside it receive true as their transaction
 * argument. An exception rolls the work back and yields -1 or false. Readers use flags on a shared
 * RepositoryStorage to pick between an object cache, a file content cache and plain queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using Dial.Dialux.UnifiedLuminaireData;
using StructureEnums;

namespace Structure.Repositories
{
    #pragma warning disable 1591

    /// <summary>
    /// Builds on DataRepository, whose ExecuteDBQuery and
    /// BeginTransaction/EndTransaction/RollBackTransaction every method here relies on. The
    /// collaborating repositories and RepositoryStorage are resolved from Locator on each call
    /// rather than kept in fields.
    /// </summary>
    internal class GroupRepository : DataRepository
    {
        public GroupRepository(DBI.DBI dbi) : base(dbi)
        {
        }

        /// <summary>
        /// Returns one LanguageDependentInformation per result row: group nodes whose NodeSubTypeID
        /// equals groupID, with PreCertified, group-type text in language langID. Each item's Tag
        /// is an int array of node ID and groupID, which GetIncompleteGroupList unpacks. When
        /// nothing matches, an empty list is returned.
        /// </summary>
        public List<LanguageDependentInformation> GetGroupAssignmentList(int langID, int groupID, bool transaction)
        {
            List<LanguageDependentInformation> groupAssignmentList =
                new List<LanguageDependentInformation>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pc =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter pGroupType = new OleDatabaseCommandParameter("NodeTypeID",
                OleDbType.Integer, (int)StructureEnums.NodeTypes.Group);
            OleDatabaseCommandParameter pGroupSubType = new OleDatabaseCommandParameter("NodeSubTypeID",
                OleDbType.Integer, groupID);
            OleDatabaseCommandParameter pLangID = new OleDatabaseCommandParameter("LangID", OleDbType.Integer,
                langID);
            OleDatabaseCommandParameter pLDIType = new OleDatabaseCommandParameter("LDIType", OleDbType.Integer,
                (int)StructureEnums.LanguageDependentInformationTypes.Group);

            // The add order matches the order in which the bracketed names appear in the HAVING
            // clause. OLE DB binds parameters by position, so reordering these lines would pair
            // values with the wrong placeholders.
            pc.Add(pGroupType);
            pc.Add(pGroupSubType);
            pc.Add(pLangID);
            pc.Add(pLDIType);

            // Content is cut to its first 65000 characters by Left, and rows are grouped on that
            // truncated value. Used counts the NodeLink rows where the node is a child, minus one;
            // the INNER JOIN drops nodes without any parent link. For example, a group linked
            // under three parents gives 3-1=2. The DialDefined filter is a literal in the SQL, not
            // a parameter.
            DataTable langDepInfoTable = ExecuteDBQuery("SELECT Node.ID AS NodeID, LanguageDependentInfo.ID AS LangDepInfoID, Left(LanguageDependentInfo.Content,65000) AS Content, Count(NodeLink.ParentID)-1 AS Used " +
                "FROM ((LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID " +
                "GROUP BY Node.ID, LanguageDependentInfo.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageID, LanguageDependentInfo.LanguageDependentInfoTypeID " +
                "HAVING ((Node.NodeTypeID=[" + pGroupType.ParamName + "]) AND (Node.NodeSubTypeID=[" +
                pGroupSubType.ParamName + "]) AND (LanguageDependentInfo.DialDefined=" +
                (int)StructureEnums.DialDefinedValues.PreCertified + ") AND (LanguageDependentInfo.LanguageID=[" + pLangID.ParamName +
                "]) AND LanguageDependentInfo.LanguageDependentInfoTypeID=[" + pLDIType.ParamName + "])", pc, transaction);

            int rowNo = langDepInfoTable.Rows.Count;

            for (int i = 0; i < rowNo; i++)
            {
                int langDepInfoID = Convert.ToInt32(langDepInfoTable.Rows[i]["LangDepInfoID"]);

                // The direct string cast assumes Content is not DBNull for any matching row.
                string langDepInfoContent = (string)langDepInfoTable.Rows[i]["Content"];

                int nodeID = Convert.ToInt32(langDepInfoTable.Rows[i]["NodeID"]);
                // The subtype comes from the argument rather than the row, because the HAVING
                // clause already restricts NodeSubTypeID to this value.
                int nodeSubType = groupID;
                // Index 0 holds the node ID and index 1 the subtype. GetIncompleteGroupList reads
                // them in this order.
                int[] tag = new[] { nodeID, nodeSubType };

                // The fixed InformationTypeID and DialDefined values repeat the query's filters,
                // so every returned item carries exactly the values it was selected by.
                LanguageDependentInformation ldi = new LanguageDependentInformation
                {
                    ID = langDepInfoID,
                    Content = langDepInfoContent,
                    LangID = langID,
                    InformationTypeID = (int)StructureEnums.LanguageDependentInformationTypes.Group,
                    DialDefined = (int)StructureEnums.DialDefinedValues.PreCertified,
                    Tag = tag
                };

                groupAssignmentList.Add(ldi);
            }

            return groupAssignmentList;
        }

        
        /// <summary>
        /// Persists groupItem and returns the group's node ID, or -1 if any step threw. With
        /// newGroup a node is created and linked under the catalogue. Otherwise groupItem.ID is
        /// kept, its file nodes and all its links are removed, and the content list is linked again
        /// from scratch. Each item's SortNo becomes its link sort number. Content that is not
        /// Information, LanguageDependentInformation or File aborts and rolls back the whole save.
        /// </summary>
        public int SaveGroup(Group groupItem, bool newGroup)
        { 
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            // Only an empty string triggers a new GUID. A null UpdateGUID fails the comparison and
            // is left as it is.
            if (groupItem.UpdateGUID == string.Empty)
                    groupItem.UpdateGUID = Guid.NewGuid().ToString();               //create update GUID

            if (newGroup)
            {
                // Everything up to EndTransaction runs in the transaction begun here. The catch
                // below rolls all of it back.
                BeginTransaction();
                try
                {
                    // first check whether our group has a name already
                    foreach (NumberedObject obj in groupItem.ContentList)
                    {
                        // Only the first PreCertified Name information in the content list is
                        // examined. If CheckInformationInDB finds it already stored (any result
                        // other than -1), its content is replaced by a new GUID string so the new
                        // group gets a name not yet in the database. The break ends the search
                        // after that first name, whether or not it was replaced.
                        if (obj.Content is Information)
                        {
                            Information info = (Information)obj.Content;
                            if ((info.DialDefined == (int)StructureEnums.DialDefinedValues.PreCertified) && (info.InformationTypeID == (int)StructureEnums.InformationTypes.Name))
                            {
                                if (structureRepository.CheckInformationInDB(info, true) != -1)
                                {
                                    info.Content = Guid.NewGuid().ToString();
                                }
                                break;
                            }
                        }
                    }

                    // generate the group node
                    int nodeNewGroup = structureRepository.CreateNewNode((int)StructureEnums.NodeTypes.Group, groupItem.NodeSubType, string.Empty, true);

                    // CreateNewNode signals failure with -1. Throwing sends control to the catch,
                    // which rolls back and returns -1.
                    if (nodeNewGroup == -1)
                    {
                        throw new Exception();
                    }

                    // link the group node to it's parent
                    structureRepository.CreateLink((int)StructureEnums.NodeTypes.Catalogue, StructureEnums.TableNames.NodeTable, nodeNewGroup, StructureEnums.TableNames.NodeTable);

                    // now go trough all items of the group by order
                    foreach (NumberedObject obj in groupItem.ContentList)
                    {
                        // The LanguageDependentInformation exclusion in the next test routes those
                        // items to the second branch, even though they also pass the Information
                        // check.
                        int sortNo = obj.SortNo;
                        // Information type
                        if ((obj.Content is Information) && !(obj.Content is LanguageDependentInformation))
                        {
                            Information info = (Information)obj.Content;
                            // Existing rows are reused: CheckInformationInDB returns a matching
                            // row's ID or -1. Only on -1 is a new row saved under the next free
                            // ID, and in both cases the link is added only if it is not already
                            // there.
                            int infoID = structureRepository.CheckInformationInDB(info, true);
                            if (infoID == -1)
                            {
                                int nextInfoID = structureRepository.GetNextFreeId("Information", true);
                                info.ID = nextInfoID;
                                structureRepository.SaveInformation(info);
                                structureRepository.CreateLinkIfNotExists(nodeNewGroup, StructureEnums.TableNames.NodeTable, info.ID, StructureEnums.TableNames.InformationTable, sortNo);
                            }
                            else
                            {
                                structureRepository.CreateLinkIfNotExists(nodeNewGroup, StructureEnums.TableNames.NodeTable, infoID, StructureEnums.TableNames.InformationTable, sortNo);
                            }
                        }
                        // language dependent information
                        else if (obj.Content is LanguageDependentInformation)
                        {
                            LanguageDependentInformation ldi = (LanguageDependentInformation)obj.Content;

                            // A null or blank TypeName becomes "0" before the lookup. The same
                            // value is then used both in the existence check and on the stored
                            // link.
                            if (string.IsNullOrWhiteSpace(ldi.TypeName))
                            {
                                ldi.TypeName = "0";
                            }

                            // Follows the same reuse-or-insert pattern as the Information branch,
                            // here against the LanguageDependentInfo table.
                            int ldiID = structureRepository.CheckLanguageDependentInformationInDB(ldi, true);
                            if (ldiID == -1)
                            {
                                int nextldiID = structureRepository.GetNextFreeId("LanguageDependentInfo", true);
                                ldi.ID = nextldiID;
                                structureRepository.SaveLanguageDependentInformation(ldi);
                                structureRepository.CreateLinkIfNotExists(nodeNewGroup, StructureEnums.TableNames.NodeTable, ldi.ID, StructureEnums.TableNames.LanguageDependentInformationTable, sortNo, ldi.TypeName);
                            }
                            else
                            {
                                structureRepository.CreateLinkIfNotExists(nodeNewGroup, StructureEnums.TableNames.NodeTable, ldiID, StructureEnums.TableNames.LanguageDependentInformationTable, sortNo, ldi.TypeName);
                            }
                        }
                        // file type
                        else if (obj.Content is File)
                        {
                            File file = (File)obj.Content;
                            // Each file is saved as its own node. The returned node ID is linked
                            // under the group with a plain CreateLink, not CreateLinkIfNotExists.
                            int fileNewNodeID = fileRepository.SaveFile(file, true);
                            if (fileNewNodeID == -1)
                            {
                                throw new Exception("File not saved");
                            }
                            structureRepository.CreateLink(nodeNewGroup, StructureEnums.TableNames.NodeTable, fileNewNodeID, StructureEnums.TableNames.NodeTable, sortNo);
                        }
                        else
                        {
                            // An unrecognised content type throws, so the catch rolls back any
                            // rows and links already written for earlier items.
                            throw new Exception("Type unknown");
                        }

                    }
               
                    // The commit happens only after every item has been saved and linked.
                    EndTransaction();
                    return nodeNewGroup;
                }
                catch(Exception)
                {
                    // The exception is discarded, and the caller sees only -1. Changes already
                    // made to groupItem in memory stay even though the database was rolled back:
                    // the UpdateGUID, a replaced name, assigned IDs and TypeName.
                    RollBackTransaction();
                    return -1;
                }
             
            }
            else
            {
                // The update path keeps the existing group node, clears everything hanging off it,
                // and rebuilds the links from the current content list.
                BeginTransaction();
                try
                {
                    // remove all links and clear files
                    List<int> groupFilenNodeIDList = fileRepository.GetFileNodeIDList(groupItem.ID, true);
                    // Each existing file node of the group is removed completely: its links, info
                    // links, language-dependent links, node links and the node itself. The loop
                    // below saves every File again as a new node.
                    foreach (int fileNodeID in groupFilenNodeIDList)
                    {
                        
                        structureRepository.DeleteLinks(fileNodeID, true);
                        structureRepository.DeleteAllInfoLinks(fileNodeID, true);
                        structureRepository.DeleteAllLangDepInfoLinks(fileNodeID, true);
                        structureRepository.DeleteAllNodeLinks(fileNodeID, true);
                        structureRepository.DeleteNode(fileNodeID, true);
                    }

                    // Only the group's own links are cleared here. The group node remains, and its
                    // ID is reused as the parent for the relinking below.
                    structureRepository.DeleteAllInfoLinks(groupItem.ID, true);
                    structureRepository.DeleteAllLangDepInfoLinks(groupItem.ID, true);
                    structureRepository.DeleteAllNodeLinks(groupItem.ID, true);

                    int nodeID = groupItem.ID;

                    foreach (NumberedObject obj in groupItem.ContentList)
                    {
                        int sortNo = obj.SortNo;
                        // Information type
                        if ((obj.Content is Information) && !(obj.Content is LanguageDependentInformation))
                        {
                            Information info = (Information)obj.Content;
                            int infoID = structureRepository.CheckInformationInDB(info, true);
                            if (infoID == -1)
                            {
                                int nextInfoID = structureRepository.GetNextFreeId("Information", true);
                                info.ID = nextInfoID;
                                structureRepository.SaveInformation(info);
                                structureRepository.CreateLinkIfNotExists(nodeID, StructureEnums.TableNames.NodeTable, info.ID, StructureEnums.TableNames.InformationTable, sortNo);
                            }
                            else
                            {
                                structureRepository.CreateLinkIfNotExists(nodeID, StructureEnums.TableNames.NodeTable, infoID, StructureEnums.TableNames.InformationTable, sortNo);
                            }
                        }
                        // language dependent information
                        else if (obj.Content is LanguageDependentInformation)
                        {
                            LanguageDependentInformation ldi = (LanguageDependentInformation)obj.Content;

                            if (string.IsNullOrWhiteSpace(ldi.TypeName))
                            {
                                ldi.TypeName = "0";
                            }

                            int ldiID = structureRepository.CheckLanguageDependentInformationInDB(ldi, true);
                            if (ldiID == -1)
                            {
                                int nextldiID = structureRepository.GetNextFreeId("LanguageDependentInfo", true);
                                ldi.ID = nextldiID;
                                structureRepository.SaveLanguageDependentInformation(ldi);
                                structureRepository.CreateLinkIfNotExists(nodeID, StructureEnums.TableNames.NodeTable, ldi.ID, StructureEnums.TableNames.LanguageDependentInformationTable, sortNo, ldi.TypeName);
                            }
                            else
                            {
                                structureRepository.CreateLinkIfNotExists(nodeID, StructureEnums.TableNames.NodeTable, ldiID, StructureEnums.TableNames.LanguageDependentInformationTable, sortNo, ldi.TypeName);
                            }
                        }
                        // file type
                        else if (obj.Content is File)
                        {
                            File file = (File)obj.Content;
                            // The ID is reset to -1 before saving, because the file nodes it may
                            // have referred to were deleted above.
                            file.ID = -1;
                            int fileNewNodeID = fileRepository.SaveFile(file, true);
                            if (fileNewNodeID == -1)
                            {
                                throw new Exception("File not saved");
                            }
                            structureRepository.CreateLink(nodeID, StructureEnums.TableNames.NodeTable, fileNewNodeID, StructureEnums.TableNames.NodeTable, sortNo);
                        }
                        else
                        {
                            throw new Exception("Type unknown");
                        }
                    }

                    EndTransaction();
                    // The update path returns the unchanged node ID taken from groupItem.
                    return nodeID;
                }
                catch (Exception)
                {
                    // As in the create path, the failure reason is not passed on; only -1 reaches
                    // the caller.
                    RollBackTransaction();
                    return -1;
                }
            }
        }

        /// <summary>
        /// Deletes group node nodeID and its links in one transaction. Returns true after commit
        /// and false after rollback. Child nodes are unlinked but not deleted, except that image
        /// file children also lose their own links. With removeLinks, DeleteNodeLinks is called as
        /// well.
        /// </summary>
        public bool DeleteGroup(int nodeID, bool removeLinks)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            BeginTransaction();
            try
            {
                // This snapshot is used further down to find the image file children, whose links
                // are removed separately.
                List<Node> childNodes = structureRepository.GetSubNodes(nodeID, true);    //get child nodes before delete links

                structureRepository.DeleteSubNodes(nodeID, true);     //delete link to child nodes without delete the node itself
                structureRepository.DeleteLinks(nodeID, true);
                structureRepository.DeleteAllNodeLinks(nodeID, true);

                structureRepository.DeleteAllInfoLinks(nodeID, true);
                structureRepository.DeleteAllLangDepInfoLinks(nodeID, true);

                // The filter matches children whose Type is File and whose SubType equals the
                // Image file subtype cast to NodeSubTypes. Their links are removed, but the child
                // nodes themselves are not deleted.
                foreach (Node child in childNodes.Where(node => node.Type == StructureEnums.NodeTypes.File && node.SubType == (StructureEnums.NodeSubTypes)StructureEnums.FileSubTypeValues.Image)) {    //remove also links of nodes with subtype image
                    structureRepository.DeleteLinks(child.Id, true);
                }
                structureRepository.DeleteNode(nodeID, true);                         //now delete node itself
                // The Catalogue node type value serves as the parent ID here, matching the link
                // SaveGroup creates for a new group.
                structureRepository.DeleteLink((int)StructureEnums.NodeTypes.Catalogue, nodeID, StructureEnums.TableNames.NodeTable, true);           //delete link to parent

                if (removeLinks)
                {
                    structureRepository.DeleteNodeLinks(nodeID, true);
                }
                EndTransaction();
                return true;
            }
            catch
            {
                RollBackTransaction();
                return false;
            }
        }


        /// <summary>
        /// Like GetGroupAssignmentList but adds SortNo from a linked reference-list sort number.
        /// The left join on a filtered sort number subquery keeps groups that have no such
        /// information, which then have a null SortNo.
        /// </summary>
        public DataTable GetGroupTable(int groupID, int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pc =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter pGroupType = new OleDatabaseCommandParameter("NodeTypeID",
                OleDbType.Integer, (int)StructureEnums.NodeTypes.Group);
            OleDatabaseCommandParameter pGroupSubType = new OleDatabaseCommandParameter("NodeSubTypeID",
                OleDbType.Integer, groupID);
            OleDatabaseCommandParameter pLangID = new OleDatabaseCommandParameter("LangID", OleDbType.Integer,
                langID);
            OleDatabaseCommandParameter pInfoType = new OleDatabaseCommandParameter("InfoType", OleDbType.Integer,
                (int)StructureEnums.InformationTypes.ReferenceListSortNumber);
            OleDatabaseCommandParameter pLDIType = new OleDatabaseCommandParameter("LDIType", OleDbType.Integer,
                (int)StructureEnums.LanguageDependentInformationTypes.Group);

            // pInfoType goes first because its placeholder sits in the FROM subquery, before the
            // HAVING placeholders, and OLE DB binds by position.
            pc.Add(pInfoType);
            pc.Add(pGroupType);
            pc.Add(pGroupSubType);
            pc.Add(pLangID);
            pc.Add(pLDIType);

            // Because SortInfo.NumericContent is a GROUP BY key, a node with two different sort
            // numbers appears as two rows. A node with no sort number keeps one row whose SortNo
            // is DBNull.
            return ExecuteDBQuery("SELECT Node.ID AS NodeID, LanguageDependentInfo.ID AS LangDepInfoID, Left(LanguageDependentInfo.Content,65000) AS Content, Count(NodeLink.ParentID)-1 AS Used, SortInfo.NumericContent AS SortNo " +
"FROM (((LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) LEFT JOIN (SELECT InformationLink.ParentID, Information.NumericContent FROM InformationLink INNER JOIN Information ON Information.ID = InformationLink.ChildID WHERE Information.InformationTypeID=[" + pInfoType.ParamName +
"] AND Information.DialDefined=" + (int)StructureEnums.DialDefinedValues.PreCertified + ") AS SortInfo ON Node.ID = SortInfo.ParentID " +
"GROUP BY Node.ID, LanguageDependentInfo.ID, Left(LanguageDependentInfo.Content,65000), SortInfo.NumericContent, Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageID, LanguageDependentInfo.LanguageDependentInfoTypeID " +
"HAVING (((Node.NodeTypeID)=["+pGroupType.ParamName+"]) AND ((Node.NodeSubTypeID)=["+pGroupSubType.ParamName+"]) AND ((LanguageDependentInfo.DialDefined)=" +
(int)StructureEnums.DialDefinedValues.PreCertified + ") AND ((LanguageDependentInfo.LanguageID)=[" + pLangID.ParamName + "]) AND " +
"((LanguageDependentInfo.LanguageDependentInfoTypeID)=[" + pLDIType.ParamName + "]));", pc, transaction);
        }

        /// <summary>
        /// Returns Group objects for every Group-type node directly linked as a child of nodeID.
        /// When storage.ForUldUsageOnly is set, an empty list is returned without querying. For
        /// each row, the object cache is used when UseCatalogueCache is on; otherwise the
        /// file-cache or plain load is used.
        /// </summary>
        public List<Group> GetNodeGroupList(int nodeID, int langID, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            if (storage.ForUldUsageOnly)
            {
                return new List<Group>();
            }

            List<Group> nodeGroupList = new List<Group>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pc =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter pNodeID = new OleDatabaseCommandParameter("NodeID",
                OleDbType.Integer, nodeID);
            OleDatabaseCommandParameter pGroupNodeType = new OleDatabaseCommandParameter("NodeTypeGroup",
                OleDbType.Integer, (int)StructureEnums.NodeTypes.Group);

            pc.Add(pNodeID);
            pc.Add(pGroupNodeType);

            DataTable groups = ExecuteDBQuery("SELECT GroupNode.ID AS GroupNodeID\r\n" +
            "FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS GroupNode ON NodeLink.ChildID = GroupNode.ID\r\n" +
            "WHERE Node.ID=["+pNodeID.ParamName+"] AND GroupNode.NodeTypeID=["+pGroupNodeType.ParamName+"]", pc, transaction);

            int rowNo = groups.Rows.Count;

            for (int i = 0; i < rowNo; i++)
            {
                int groupNodeID = Convert.ToInt32(groups.Rows[i]["GroupNodeID"]);
                Group group;
                // ReSharper disable RedundantIfElseBlock
                if (storage.UseCatalogueCache) {

                    if (storage.ObjectCache.ContainsKey(groupNodeID)) {
                        // Index 0 of ObjectCacheStats counts cache hits and index 1 counts misses.
                        storage.ObjectCacheStats[0]++;
                        group = (Group) storage.ObjectCache.GetItem(groupNodeID);
                    }
                    else {
                        storage.ObjectCacheStats[1]++;
                        // On a miss the group is loaded and stored under its node ID alone. A
                        // later hit therefore returns that cached Group whatever langID is passed,
                        // and a null result from GetGroup is cached and added as it is.
                        group = storage.UseFileContentCache ? GetGroupUsingFileCache(groupNodeID, langID, transaction) : GetGroup(groupNodeID, langID, transaction);
                        storage.ObjectCache.Add(groupNodeID, group);
                    }
                } else if (storage.UseFileContentCache) {
                    group = GetGroupUsingFileCache(groupNodeID, langID, transaction);
                } else {
                    group = GetGroup(groupNodeID, langID, transaction);
                }

                nodeGroupList.Add(group);
            }
            return nodeGroupList;
        }

        /// <summary>
        /// Loads every group node of the given subtype. Unlike GetNodeGroupList, it ignores the
        /// object cache and the ForUldUsageOnly flag, choosing only between the file-cache and
        /// plain loaders.
        /// </summary>
        public List<Group> GetGroupList(int groupSubTypeID, int langID, bool transaction) {

            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            List<Group> nodeGroupList = new List<Group>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pc =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter pGroupNodeType = new OleDatabaseCommandParameter("NodeTypeID",
                OleDbType.Integer, (int)StructureEnums.NodeTypes.Group);
            OleDatabaseCommandParameter pGroupSubType = new OleDatabaseCommandParameter("NodeSubTypeID",
                OleDbType.Integer, groupSubTypeID);

            pc.Add(pGroupNodeType);
            pc.Add(pGroupSubType);

            DataTable groups = ExecuteDBQuery("SELECT Node.ID FROM Node\r\n" +
            "WHERE Node.NodeTypeID=[" + pGroupNodeType.ParamName + "] AND Node.NodeSubTypeID=[" + pGroupSubType.ParamName + "]", pc, transaction);

            int rowNo = groups.Rows.Count;

            for (int i = 0; i < rowNo; i++)
            {
                int groupNodeID = Convert.ToInt32(groups.Rows[i]["ID"]);
                Group group = storage.UseFileContentCache ? GetGroupUsingFileCache(groupNodeID, langID, transaction) : GetGroup(groupNodeID, langID, transaction);

                nodeGroupList.Add(group);
            }
            return nodeGroupList;
        }

        /// <summary>
        /// Builds lightweight Groups from GetGroupAssignmentList. Each holds its node ID and
        /// subtype from the Tag array and one content item, the group text, with SortNo 0. No
        /// information or files are loaded. A node with several matching texts yields several Group
        /// objects.
        /// </summary>
        public List<Group> GetIncompleteGroupList(int groupSubTypeID, int langID, bool transaction) {

            List<Group> groupAssignmentList = new List<Group>();
            foreach (LanguageDependentInformation ldi in GetGroupAssignmentList(langID, groupSubTypeID, transaction)) {
                Group gRef = new Group();
                gRef.ID = ((int[])ldi.Tag)[0];
                gRef.NodeSubType = ((int[])ldi.Tag)[1];
                NumberedObject newRefObject = new NumberedObject();
                newRefObject.Content = ldi;
                newRefObject.SortNo = 0;
                gRef.ContentList.Add(newRefObject);
                groupAssignmentList.Add(gRef);
            }

            return groupAssignmentList;
        }

        /// <summary>
        /// Forces the file content cache on for the duration of GetGroupList, then puts back the
        /// caller's previous setting.
        /// </summary>
        public List<Group> GetGroupListUsingFileCache(int groupSubTypeID, int langID, bool transaction) {

            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            bool fcac = storage.UseFileContentCache;
            storage.UseFileContentCache = true;

            List<Group> grContents = GetGroupList(groupSubTypeID, langID, transaction);
            storage.UseFileContentCache = fcac;

            return grContents;
        }


        /// <summary>
        /// Returns null when no Node row has groupNodeID. The node's type is not checked; NodeType
        /// is simply set to Group, and NodeSubType is taken from the row. Language-dependent
        /// information, information and files are each fetched with their sort numbers.
        /// </summary>
        public Group GetGroup(int groupNodeID, int langID, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            Group group = new Group();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> pc =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter pGroupNodeID = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer,
                groupNodeID);
            pc.Add(pGroupNodeID);

            DataTable groupSubTypeTable = ExecuteDBQuery("SELECT Node.NodeSubTypeID " +
                                                        "FROM Node " +
                                                        "WHERE Node.ID=[" + pGroupNodeID.ParamName + "]", pc, transaction);

            int groupSubType = 0;
            if (groupSubTypeTable.Rows.Count > 0)
            {
                // The direct int cast needs the column to come back as a boxed 32-bit integer,
                // unlike the Convert.ToInt32 used for other columns.
                groupSubType = (int)groupSubTypeTable.Rows[0]["NodeSubTypeID"];
            }
            else
            {
                return null;
            }


            group.NodeType = (int)StructureEnums.NodeTypes.Group;
            group.ID = groupNodeID;
            group.NodeSubType = groupSubType;

            // langID filters only the language-dependent lookup. The information and file lists
            // are read without a language.
            List<NumberedObject> ldInfoList = structureRepository.GetLanguageDependentInformationListWithSortNo(groupNodeID, langID, transaction);
            List<NumberedObject> infoList = structureRepository.GetInformationListWithSortNo(groupNodeID, transaction);
            List<NumberedObject> fileList;
            // ReSharper disable RedundantIfElseBlock
            if (storage.UseFileContentCache) {
                // The file list comes from the cache-backed call when UseFileContentCache is on.
                // GetGroupUsingFileCache relies on this to switch the source.
                fileList = fileRepository.GetFileListWithSortNoUsingCache(groupNodeID, transaction);
            }
            else {
                fileList = fileRepository.GetFileListWithSortNo(groupNodeID, transaction);
            }
            // ReSharper restore RedundantIfElseBlock

            group.ContentList.AddRange(ldInfoList);
            group.ContentList.AddRange(infoList);
            // ContentList holds language-dependent items, then information, then files, without
            // sorting. Item order has to come from each NumberedObject's SortNo.
            group.ContentList.AddRange(fileList);

            return group;

        }

        public Group GetGroupUsingFileCache(int groupNodeID, int langID, bool transaction) {

            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            // The current flag is saved so that turning the file cache on affects only this one
            // GetGroup call.
            bool fcac = storage.UseFileContentCache;
            storage.UseFileContentCache = true;

            Group group = GetGroup(groupNodeID, langID, transaction);

            storage.UseFileContentCache = fcac;

            return group;
        }


        /// <summary>
        /// Delegates to DeleteNodeLinkByChildNodeType with the Group node type, so only links from
        /// parentID to children of that type are targeted.
        /// </summary>
        public void DeleteAllGroupLinks(int parentID, bool transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            structureRepository.DeleteNodeLinkByChildNodeType(parentID, (int)StructureEnums.NodeTypes.Group, transaction);
        }

    }
}
