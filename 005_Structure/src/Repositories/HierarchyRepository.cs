/*
 * Saves and loads hierarchies. A hierarchy is a Structure node that owns a tree of HierarchyNode
 * rows, and each row names its parent in PreviousNodeID. Saving creates the node, inserts new
 * items parent-first so that every child can reference an existing id, and then links the
 * top-level items to the node. Loading follows those links and then PreviousNodeID recursively.
 * Deleting loads the tree first and removes rows children-first. Other queries return orphaned,
 * child or group ids. StructureRepository and FileRepository come from Locator on each call, and
 * every database call gets the transaction flag unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    /// <summary>
    /// Works with Node rows for hierarchies and info nodes, Link rows from a hierarchy to its
    /// top-level items, and HierarchyNode rows for the items. An id of -1 on a hierarchy, item or
    /// info node means it has not been written yet.
    /// </summary>
    internal class HierarchyRepository : DataRepository
    {
        public HierarchyRepository(DBI.DBI dbi) : base(dbi)
        {

        }

        /// <summary>
        /// Writes a hierarchy whose ID is -1 and returns its new node id. Any other ID throws
        /// NotImplementedException, so an existing hierarchy cannot be saved again here. Items are
        /// inserted before the top-level links are created, because each link uses the item's
        /// ItemID, which SaveHierarchyItemList assigns. GetHierarchy reaches top-level rows only
        /// through these links, so without them the items would not load.
        /// </summary>
        public int SaveHierarchy(Hierarchy hierarchy, StructureEnums.NodeSubTypes hierarchyType, Boolean transaction)
        {
            // Both repositories are resolved from Locator on every call rather than held in
            // fields.
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            if (hierarchy.ID == -1)
            {
                // The id from CreateNewNode replaces -1, and the info, language-dependent info and
                // file saves that follow are all keyed on it, so it must be set first.
                hierarchy.ID = structureRepository.CreateNewNode((int)StructureEnums.NodeTypes.Structure, (int)hierarchyType, "", transaction);
                structureRepository.SaveInformationList(hierarchy, transaction);
                structureRepository.SaveLangDepInfoList(hierarchy, transaction);
                fileRepository.SaveFileList(hierarchy.ID, hierarchy.Files, transaction);

                // The new hierarchy node is linked under the Root special node, while item info
                // nodes further down are linked under Library.
                structureRepository.CreateLinkIfNotExists((int)StructureEnums.SpecialNodes.Root, StructureEnums.TableNames.Node, hierarchy.ID, StructureEnums.TableNames.Node, 0, transaction);

                // Save all child hierarchy items and link with parent node
                SaveHierarchyItemList(hierarchy, hierarchyType, transaction);
                // This runs only after every item is saved, so each ItemID now holds its
                // HierarchyNode id; the child table is HierarchyNode, which is the table
                // GetHierarchy joins on.
                foreach (HierarchyItem item in hierarchy.HierarchyTopLevelItems)
                {
                    structureRepository.CreateLinkIfNotExists(hierarchy.ID, StructureEnums.TableNames.Node, item.ItemID, StructureEnums.TableNames.HierarchyNode, 0, transaction);
                }

                return hierarchy.ID;
            }
            else
            {
                // Hierarchies should only be saved if they are new (not updated, deleted or already saved!)
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Inserts each top-level item and then its subtree. An item whose ItemID is not -1 throws
        /// NotImplementedException, and so does an info node whose ID is not -1, so the whole tree
        /// must be new. It differs from SaveHierarchyItem only in the PreviousNodeID it writes: the
        /// hierarchy's id here, the parent item's id there.
        /// </summary>
        private void SaveHierarchyItemList(Hierarchy hierarchy, StructureEnums.NodeSubTypes hierarchyType, Boolean transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            // Save all child hierarchy items
            foreach (HierarchyItem item in hierarchy.HierarchyTopLevelItems)
            {
                if (item.ItemID == -1)
                {
                    // Save the Infonode if so exists
                    if (item.ItemNode != null)
                    {
                        // The info node is created and linked under Library before the group check
                        // below, so when that check throws, this node has already been written.
                        if (item.ItemNode.ID == -1)
                        {
                            item.ItemNode.ID = structureRepository.CreateNewNode((int)StructureEnums.NodeTypes.HierarchyItemNode, (int)hierarchyType, "", transaction);
                            structureRepository.SaveInformationList(item.ItemNode, transaction);
                            structureRepository.SaveLangDepInfoList(item.ItemNode, transaction);

                            fileRepository.SaveFileList(item.ItemNode.ID, item.ItemNode.Files, transaction);

                            structureRepository.CreateLinkIfNotExists((int)StructureEnums.SpecialNodes.Library, StructureEnums.TableNames.Node, item.ItemNode.ID, StructureEnums.TableNames.Node, 0, transaction);
                        }
                        else
                            throw new NotImplementedException();
                    }

                    // Check if the group/language node is already present in the database
                    if (structureRepository.AssertNodeInDB(item.GroupID, (int)StructureEnums.NodeTypes.Language, -1, false, transaction) != DBA.NodeResult.Success)
                    {
                        // AssertNodeInDB must report Success for GroupID as a Language node; any
                        // other result stops the save here, before the item row is inserted.
                        throw new ArgumentException("The group node is missing in the database");
                    }

                    int itemID;
                    // Ids come from GetNextFreeId on HierarchyNode.NodeID and are requested one
                    // item at a time, each after the previous item's row has been inserted.
                    itemID = structureRepository.GetNextFreeId("HierarchyNode", "NodeID", transaction);

                    // An id equal to the hierarchy's node id is skipped; for example, 42 becomes
                    // 43 when hierarchy.ID is 42. Top-level rows store the hierarchy id as
                    // PreviousNodeID, and children are loaded by PreviousNodeID equal to the item
                    // id. An item sharing that id would therefore get the top-level rows as its
                    // children on load.
                    if (itemID == hierarchy.ID)
                        itemID++;

                    item.ItemID = itemID;

                    // Each [Name:] placeholder has a parameter of the same name in the collection
                    // built below, one for each of the six columns.
                    string dbQuery = "INSERT INTO HierarchyNode (NodeID, LanguageID, PreviousNodeID, HierarchyLevel, SortNo, NodePresentationTypeID)\r\n                       VALUES ([ItemID:], [GroupID:], [PrevNodeID:], [Level:], [SortNo:], [InfoNodeID:])";

                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

                    OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("ItemID", OleDbType.Integer, item.ItemID);
                    OleDatabaseCommandParameter dbCommandParameter2 = new OleDatabaseCommandParameter("GroupID", OleDbType.Integer, item.GroupID);
                    OleDatabaseCommandParameter dbCommandParameter3 =
                        new OleDatabaseCommandParameter("PrevNodeID", OleDbType.Integer, hierarchy.ID); // Parent node on top level is always the hierarchy itself
                    // Level is written as given. GetHierarchy throws when a top-level row has a
                    // level other than 0, so top-level items need Level 0 to load back.
                    OleDatabaseCommandParameter dbCommandParameter4 = new OleDatabaseCommandParameter("Level", OleDbType.Integer, item.Level);
                    OleDatabaseCommandParameter dbCommandParameter5 = new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, item.SortNo);
                    OleDatabaseCommandParameter dbCommandParameter6;
                    // Without an ItemNode the column gets -1 in place of an info node id.
                    if (item.ItemNode != null)
                        dbCommandParameter6 = new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, item.ItemNode.ID);
                    else
                        dbCommandParameter6 = new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, -1);

                    dbCommandParameters.Add(dbCommandParameter1);
                    dbCommandParameters.Add(dbCommandParameter2);
                    dbCommandParameters.Add(dbCommandParameter3);
                    dbCommandParameters.Add(dbCommandParameter4);
                    dbCommandParameters.Add(dbCommandParameter5);
                    dbCommandParameters.Add(dbCommandParameter6);

                    // The row is inserted before the recursion, so every child can use this item's
                    // ItemID as its PreviousNodeID.
                    ExecuteDBNonQuery(dbQuery, dbCommandParameters, transaction);

                    // Save child-item entries
                    foreach (HierarchyItem childStanHierarchy in item.HierarchyChildItems)
                    {
                        // Children go through SaveHierarchyItem, which takes the parent id from
                        // ParentItem, so each child's ParentItem must point to this item.
                        SaveHierarchyItem(childStanHierarchy, hierarchyType, transaction, hierarchy);
                    }
                }
                else
                {
                    // Hierarchy items should only be saved if they are new (not updated, deleted or already saved!)
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Recursive counterpart of SaveHierarchyItemList for items below the top level. It applies
        /// the same new-only checks, info node creation, group check and id allocation, but
        /// PreviousNodeID comes from item.ParentItem.ItemID. The hierarchy is passed only so that
        /// its id can be skipped during allocation.
        /// </summary>
        private void SaveHierarchyItem(HierarchyItem item, StructureEnums.NodeSubTypes hierarchyType, Boolean transaction, Hierarchy hierarchy)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            if (item.ItemID == -1)
            {
                // Save the Infonode if so exists
                if (item.ItemNode != null)
                {
                    // As at the top level, only a new info node (ID -1) is created; one that
                    // already has an id throws.
                    if (item.ItemNode.ID == -1)
                    {
                        item.ItemNode.ID = structureRepository.CreateNewNode((int)StructureEnums.NodeTypes.HierarchyItemNode, (int)hierarchyType, "", transaction);
                        structureRepository.SaveInformationList(item.ItemNode, transaction);
                        structureRepository.SaveLangDepInfoList(item.ItemNode, transaction);

                        fileRepository.SaveFileList(item.ItemNode.ID, item.ItemNode.Files, transaction);

                        structureRepository.CreateLinkIfNotExists((int)StructureEnums.SpecialNodes.Library, StructureEnums.TableNames.Node, item.ItemNode.ID, StructureEnums.TableNames.Node, 0, transaction);
                    }
                    else
                        throw new NotImplementedException();
                }

                // Check if the group/language node is already present in the database
                if (structureRepository.AssertNodeInDB(item.GroupID, (int)StructureEnums.NodeTypes.Language, -1, false, transaction) != DBA.NodeResult.Success)
                {
                    throw new ArgumentException("The group node is missing in the database");
                }

                int itemID;
                itemID = structureRepository.GetNextFreeId("HierarchyNode", "NodeID", transaction);
                // This is the same skip as for top-level items, and it keeps child ids apart from
                // the hierarchy's node id.
                if (itemID == hierarchy.ID)
                    itemID++;
                item.ItemID = itemID;

                string dbQuery = "INSERT INTO HierarchyNode (NodeID, LanguageID, PreviousNodeID, HierarchyLevel, SortNo, NodePresentationTypeID)\r\n                   VALUES ([ItemID:], [GroupID:], [PrevNodeID:], [Level:], [SortNo:], [InfoNodeID:])";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("ItemID", OleDbType.Integer, item.ItemID);
                OleDatabaseCommandParameter dbCommandParameter2 = new OleDatabaseCommandParameter("GroupID", OleDbType.Integer, item.GroupID);
                // ParentItem must be set and already inserted. The recursion order guarantees the
                // insert, because a parent writes its row before it visits its children.
                OleDatabaseCommandParameter dbCommandParameter3 =
                    new OleDatabaseCommandParameter("PrevNodeID", OleDbType.Integer, item.ParentItem.ItemID);
                // On load, a child row with HierarchyLevel 0 throws, so child items need a
                // non-zero Level.
                OleDatabaseCommandParameter dbCommandParameter4 = new OleDatabaseCommandParameter("Level", OleDbType.Integer, item.Level);
                OleDatabaseCommandParameter dbCommandParameter5 = new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, item.SortNo);
                OleDatabaseCommandParameter dbCommandParameter6;
                if (item.ItemNode != null)
                    dbCommandParameter6 = new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, item.ItemNode.ID);
                else
                    dbCommandParameter6 = new OleDatabaseCommandParameter("InfoNodeID", OleDbType.Integer, -1);

                dbCommandParameters.Add(dbCommandParameter1);
                dbCommandParameters.Add(dbCommandParameter2);
                dbCommandParameters.Add(dbCommandParameter3);
                dbCommandParameters.Add(dbCommandParameter4);
                dbCommandParameters.Add(dbCommandParameter5);
                dbCommandParameters.Add(dbCommandParameter6);

                ExecuteDBNonQuery(dbQuery, dbCommandParameters, transaction);

                // Save child-item entries
                foreach (HierarchyItem childStanHierarchy in item.HierarchyChildItems)
                {
                    // The depth-first recursion writes the subtree parent-first; it stops at items
                    // with no HierarchyChildItems.
                    SaveHierarchyItem(childStanHierarchy, hierarchyType, transaction, hierarchy);
                }
            }
            else
            {
                // Hierarchy items should only be saved if they are new (not updated, deleted or already saved!)
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Finds the Structure node of the given subtype that is linked through InformationLink to
        /// a matching Information row, then loads it in full with GetHierarchy. If several nodes
        /// match, the first returned row is used; if none match, the result is null.
        /// </summary>
        public Hierarchy GetHierarchyByLangID(Int32 langID, StructureEnums.NodeSubTypes hierarchyType, Boolean transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            // The Information row must have DialDefined = 1 and type GroupNumber and must hold
            // langID as its NumericContent; the node type and subtype parameters narrow the search
            // to hierarchies of this kind.
            OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, (int)StructureEnums.InformationTypes.GroupNumber);
            OleDatabaseCommandParameter dbCommandParameter2 = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            OleDatabaseCommandParameter dbCommandParameter3 = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.Structure);
            OleDatabaseCommandParameter dbCommandParameter4 = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)hierarchyType);

            dbCommandParameters.Add(dbCommandParameter1);
            dbCommandParameters.Add(dbCommandParameter2);
            dbCommandParameters.Add(dbCommandParameter3);
            dbCommandParameters.Add(dbCommandParameter4);

            DataTable node = ExecuteDBQuery("SELECT Node.ID FROM Node INNER JOIN (InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID) ON InformationLink.ParentID = Node.ID WHERE Information.DialDefined = 1 AND Information.InformationTypeID = [InfoTypeID:] AND Information.NumericContent = [LangID:] AND Node.NodeTypeID = [NodeTypeID:] AND Node.NodeSubTypeID = [NodeSubTypeID:]", dbCommandParameters, transaction);

            if (node.Rows.Count > 0)
                return GetHierarchy(Convert.ToInt32(node.Rows[0]["ID"]), transaction);
            else return null;
        }

        /// <summary>
        /// Loads the full tree so that every item row can be deleted children-first. It then
        /// removes the node's links to HierarchyNode children, its info links, its
        /// language-dependent info links and finally the node itself. If no top-level items are
        /// reachable, a HierarchyNode row whose NodeID equals the node id is deleted instead.
        /// </summary>
        public void DeleteHierarchy(int hierarchyNodeID, Boolean transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            Locator.Resolve<FileRepository>();

            Hierarchy hierarchy = GetHierarchy(hierarchyNodeID, transaction);

            // Delete children and then hierarchyItems
            if (hierarchy.HierarchyTopLevelItems.Count > 0)
            {
                foreach (HierarchyItem item in hierarchy.HierarchyTopLevelItems)
                {
                    DeleteHierarchyItems(item, transaction);
                }
            }
            else
            {
                // Catch an incomplete Hierarchy
                HierarchyItem item = new HierarchyItem();
                // A bare item carrying only the hierarchy's id makes DeleteHierarchyItems remove a
                // row with that NodeID, if one exists.
                item.ItemID = hierarchyNodeID;
                DeleteHierarchyItems(item, transaction);
            }

            // Delete links and node hierarchy
            structureRepository.DeleteLinkByChildType(hierarchyNodeID, (int)StructureEnums.TableNames.HierarchyNode, transaction);
            structureRepository.DeleteAllInfoLinks(hierarchyNodeID, transaction);
            structureRepository.DeleteAllLangDepInfoLinks(hierarchyNodeID, transaction);
            structureRepository.DeleteNode(hierarchyNodeID, transaction);
        }

        /// <summary>
        /// Deletes depth-first, removing every descendant in HierarchyChildItems before the item's
        /// own row. Only children already in the object are visited and nothing is queried here, so
        /// the tree must be loaded beforehand, as DeleteHierarchy does through GetHierarchy.
        /// </summary>
        private void DeleteHierarchyItems(HierarchyItem item, Boolean transaction)
        {
            if (item.HierarchyChildItems != null)
            {
                foreach (HierarchyItem childItem in item.HierarchyChildItems)
                {
                    DeleteHierarchyItems(childItem, transaction);
                }
            }

            string dbQuery;
            dbQuery = "DELETE FROM HierarchyNode WHERE NodeID = [ID:]";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("ID", OleDbType.Integer, item.ItemID);
            dbCommandParameters.Add(dbCommandParameter1);

            ExecuteDBNonQuery(dbQuery, dbCommandParameters, transaction);
        }

        /// <summary>
        /// Each id becomes a bare item with only ItemID set, and no children are loaded for it, so
        /// each call removes that id's own HierarchyNode row without looking up descendants. A null
        /// list does nothing.
        /// </summary>
        public void DeleteHierarchyItemsByID(List<Int32> hierarchyItemIDs, Boolean transaction)
        {
            if (hierarchyItemIDs != null)
            {
                foreach (int itemId in hierarchyItemIDs)
                {
                    // Delete children and then hierarchyItems
                    HierarchyItem item = new HierarchyItem();
                    item.ItemID = itemId;
                    DeleteHierarchyItems(item, transaction);
                }
            }
        }

        /// <summary>
        /// Builds a hierarchy from its node id. It reads the node's info lists and files, then
        /// turns every HierarchyNode row linked from the node, with HierarchyNode as child table,
        /// into a top-level item. Each item's info node and subtree are loaded recursively.
        /// </summary>
        public Hierarchy GetHierarchy(int hierarchyNodeID, Boolean transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            Hierarchy hierarchy = new Hierarchy();
            hierarchy.ID = hierarchyNodeID;

            hierarchy.Infos = structureRepository.GetInformationList(hierarchyNodeID, transaction);
            hierarchy.LangDepInfos = structureRepository.GetLanguageDependentInformationList(hierarchyNodeID, 0, transaction);
            hierarchy.Files = fileRepository.GetFileListUsingCache(hierarchyNodeID, transaction);


            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, hierarchyNodeID);
            OleDatabaseCommandParameter dbCommandParameter2 = new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)StructureEnums.TableNames.HierarchyNode);
            dbCommandParameters.Add(dbCommandParameter1);
            dbCommandParameters.Add(dbCommandParameter2);

            // Top-level items are found through Link rows, not through PreviousNodeID, so rows
            // without the link that SaveHierarchy creates are not loaded here.
            foreach (DataRow row in ExecuteDBQuery("SELECT NodeID, LanguageID, PreviousNodeID, HierarchyLevel, HierarchyNode.SortNo, NodePresentationTypeID FROM HierarchyNode INNER JOIN Link ON HierarchyNode.NodeID = Link.ChildID WHERE Link.ParentID = [NodeID:] AND Link.ChildTableNameID = [TableNameID:]", dbCommandParameters, transaction).Rows)
            {
                HierarchyItem item = new HierarchyItem();
                if (row["NodeID"] != System.DBNull.Value)
                {
                    item.ItemID = Convert.ToInt32(row["NodeID"]);
                }
                if (row["LanguageID"] != System.DBNull.Value)
                {
                    item.GroupID = Convert.ToInt32(row["LanguageID"]);
                }
                // The level is checked only when both PreviousNodeID and HierarchyLevel are
                // present. Level 0 ties the item to the hierarchy, and any other level throws. If
                // either column is null, ParentNode and Level are not set here.
                if (row["PreviousNodeID"] != System.DBNull.Value && row["HierarchyLevel"] != System.DBNull.Value)
                {
                    // Is a TopNode possible?
                    if(Convert.ToInt32(row["HierarchyLevel"]) == 0)
                    {
                        item.ParentNode = hierarchy;
                        item.Level = 0;
                    }
                    else
                    {
                        throw new Exception("Hierarchy-Item TopNodes must have Level 0");
                    }
                }
                if (row["SortNo"] != System.DBNull.Value)
                {
                    item.SortNo = Convert.ToInt32(row["SortNo"]);
                }
                if (row["NodePresentationTypeID"] != System.DBNull.Value)
                {
                    // This column holds the id written as InfoNodeID on save, so the value is
                    // loaded back as a HierarchyItemNode.
                    item.ItemNode = GetHierarchyItemInfoNode(Convert.ToInt32(row["NodePresentationTypeID"]), transaction);
                }

                // Children are loaded before the item is added, so the whole subtree is complete
                // when the loop ends.
                GetHierarchyItemChildren(item, transaction);
                hierarchy.HierarchyTopLevelItems.Add(item);
            }

            return hierarchy;
        }

        /// <summary>
        /// Loads an item's info node with the same information, language-dependent information and
        /// file calls that GetHierarchy uses for the hierarchy node itself.
        /// </summary>
        private HierarchyItemNode GetHierarchyItemInfoNode(int hierarchyItemNodeID, Boolean transaction)
        {
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepository = Locator.Resolve<FileRepository>();

            HierarchyItemNode hierarchyItemInfoNode = new HierarchyItemNode();
            hierarchyItemInfoNode.ID = hierarchyItemNodeID;

            hierarchyItemInfoNode.Infos = structureRepository.GetInformationList(hierarchyItemNodeID, transaction);
            hierarchyItemInfoNode.LangDepInfos = structureRepository.GetLanguageDependentInformationList(hierarchyItemNodeID, 0, transaction);
            hierarchyItemInfoNode.Files = fileRepository.GetFileListUsingCache(hierarchyItemNodeID, transaction);

            return hierarchyItemInfoNode;
        }

        /// <summary>
        /// Loads the direct children of parentItem by PreviousNodeID equal to its ItemID and
        /// recurses into each one, so the subtree is read depth-first. A child row with
        /// HierarchyLevel 0 throws. Otherwise the level is copied and ParentItem is set, which
        /// SaveHierarchyItem relies on when the tree is written again.
        /// </summary>
        private void GetHierarchyItemChildren(HierarchyItem parentItem, Boolean transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, parentItem.ItemID);
            dbCommandParameters.Add(dbCommandParameter1);

            foreach (DataRow row in ExecuteDBQuery("SELECT NodeID, LanguageID, PreviousNodeID, HierarchyLevel, SortNo, NodePresentationTypeID FROM HierarchyNode WHERE PreviousNodeID = [NodeID:]", dbCommandParameters, transaction).Rows)
            {
                HierarchyItem item = new HierarchyItem();
                if (row["NodeID"] != System.DBNull.Value)
                {
                    item.ItemID = Convert.ToInt32(row["NodeID"]);
                }
                if (row["LanguageID"] != System.DBNull.Value)
                {
                    item.GroupID = Convert.ToInt32(row["LanguageID"]);
                }
                if (row["PreviousNodeID"] != System.DBNull.Value && row["HierarchyLevel"] != System.DBNull.Value)
                {
                    // Is a TopNode possible?
                    if (Convert.ToInt32(row["HierarchyLevel"]) == 0)
                    {
                        throw new Exception("Hierarchy-Item TopNodes must have Level 0");
                    }
                    else
                    {
                        item.ParentItem = parentItem;
                        item.Level = Convert.ToInt32(row["HierarchyLevel"]);
                    }
                }
                if (row["SortNo"] != System.DBNull.Value)
                {
                    item.SortNo = Convert.ToInt32(row["SortNo"]);
                }
                if (row["NodePresentationTypeID"] != System.DBNull.Value)
                {
                    item.ItemNode = GetHierarchyItemInfoNode(Convert.ToInt32(row["NodePresentationTypeID"]), transaction);
                }

                GetHierarchyItemChildren(item, transaction);
                parentItem.HierarchyChildItems.Add(item);
            }
        }

        /// <summary>
        /// Returns the ids of rows below the top level (HierarchyLevel &gt; 0) whose PreviousNodeID
        /// matches no NodeID in HierarchyNode; the subquery collects every row whose parent row
        /// exists. For example, rows 10 (level 0), 11 (previous 10, level 1) and 12 (previous 99,
        /// no row 99, level 1) give [12]. When nothing matches, the result is null, not an empty
        /// list.
        /// </summary>
        public List<int> GetUnassignedHierarchyItems(bool transaction)
        {
            List<int> unassignedItems = new List<int>();

            DataTable dataTable = ExecuteDBQuery("SELECT HierarchyNode.NodeID FROM HierarchyNode WHERE (HierarchyNode.NodeID NOT IN " +
                                                 "(SELECT DISTINCT H2.NodeID FROM HierarchyNode AS H1 Left JOIN HierarchyNode AS H2 ON H2.PreviousNodeID = H1.NodeID WHERE H2.NodeID Is Not Null) " +
                                                 "AND HierarchyNode.HierarchyLevel > 0);", null, transaction);

            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // row[0] is the NodeID column selected above, converted through its string
                    // form.
                    unassignedItems.Add(Convert.ToInt32(row[0].ToString()));
                }

                return unassignedItems;
            }

            return null;
        }

        /// <summary>
        /// Returns level-0 rows whose PreviousNodeID matches no Node.ID, such as rows whose
        /// hierarchy node no longer exists. Returns null when there are none.
        /// </summary>
        public List<int> GetUnassignedTopHierarchyItems(bool transaction)
        {
            List<int> unassignedItems = new List<int>();

            DataTable dataTable = ExecuteDBQuery("SELECT HierarchyNode.NodeID FROM HierarchyNode WHERE (HierarchyNode.NodeID NOT IN " +
                                                 "(SELECT DISTINCT HierarchyNode.NodeID FROM HierarchyNode LEFT JOIN Node ON HierarchyNode.PreviousNodeID = Node.ID WHERE HierarchyNode.HierarchyLevel = 0 AND Node.ID IS NOT NULL) " +
                                                 "AND HierarchyNode.HierarchyLevel = 0);", null, transaction);

            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    unassignedItems.Add(Convert.ToInt32(row[0].ToString()));
                }
                return unassignedItems;
            }

            return null;
        }

        /// <summary>
        /// Returns only the direct children, found by PreviousNodeID. When the parent has none, the
        /// result is null rather than an empty list, so callers must check for null.
        /// </summary>
        public List<int> GetHierarchyChildIds(int parentId, bool transaction)
        {
            List<int> childItems = new List<int>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> dbCommandParameters =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter dbCommandParameter1 = new OleDatabaseCommandParameter("PreviousNodeID", OleDbType.Integer, parentId);
            dbCommandParameters.Add(dbCommandParameter1);

            DataTable dataTable = ExecuteDBQuery("SELECT DISTINCT HierarchyNode.NodeID FROM HierarchyNode WHERE PreviousNodeID = [PreviousNodeID:];", dbCommandParameters, transaction);

            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    childItems.Add(Convert.ToInt32(row[0].ToString()));
                }
                return childItems;
            }

            return null;
        }

        /// <summary>
        /// Returns the distinct non-null LanguageID values across all items. Unlike the id queries
        /// above, it returns an empty list when there are none. The Contains check also keeps the
        /// list free of duplicates.
        /// </summary>
        public List<int> GetGroupsUsedInHierarchies(bool transaction)
        {
            List<int> dataTable = new List<int>();

            DataTable dataValues = ExecuteDBQuery("SELECT DISTINCT LanguageID FROM HierarchyNode", null, transaction);

            for (int i = 0; i < dataValues.Rows.Count; i++)
            {
                if (dataValues.Rows[i][0] != DBNull.Value)
                {
                    int languageId = Convert.ToInt32(dataValues.Rows[i][0]);
                    if (!dataTable.Contains(languageId))
                    {
                        dataTable.Add(languageId);
                    }
                }
            }
            
            return dataTable;
        }
    }
}
