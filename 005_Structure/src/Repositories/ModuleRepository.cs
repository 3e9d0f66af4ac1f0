/*
 * Reads and writes modules and their channels as linked nodes through the shared repository
 * locator. Saving writes a module node with its information, language-dependent information,
 * geometries and channels, and links each child to the module. Listing runs SQL over the node,
 * link and information tables and returns DataTables with ID, Name and Used columns. These lists
 * drop rows marked deleted, or keep only those rows. SearchModuleNodes walks the node tree to
 * collect module IDs, which the filtered GetModuleList overload can then pick rows by.
 */
using DBI;
using Dial.Data.OleDatabases;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Structure.Repositories
{
    internal class ModuleRepository:DataRepository
    {
        #region constructors
        /// <summary>
        /// Passes the database interface to DataRepository, which provides the transaction and
        /// query helpers used below.
        /// </summary>
        public ModuleRepository(DBI.DBI dbi) : base(dbi)
        {

        }
        #endregion constructors
        /// <summary>
        /// Saves a module to the database. Module can be new or modified.
        /// </summary>
        /// <param name="module">The module to save.</param>
        /// <returns>Returns the modules ID.</returns>
        public int SaveModule(Module module)
        {
            // Resolved on every call, not cached in fields, so each method depends on the locator
            // being set up before it runs.
            StructureRepository structRep = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();
            GeometryRepository geoRep = Locator.Resolve<GeometryRepository>();
            //save a new module
            if (module.ID == -1)
            {
                // The whole new-module save runs in one transaction, and every nested call gets
                // true for its transaction flag. If any step throws, no half-built node and link
                // tree is left behind.
                this.BeginTransaction();
                // SaveChannel does not open its own transaction, so the channel writes inside this
                // block are committed or rolled back together with the module.
                try
                {
                //create a node in the database and set the module's new ID
                module.ID = structRep.CreateNewNode(module.NodeType, module.NodeSubType, String.Empty, true);

                //link the modules directory with the new node
                structRep.CreateLinkIfNotExists(3, StructureEnums.TableNames.Node, module.ID,StructureEnums.TableNames.Node);

                //store the language dependent info
                structRep.SaveLangDepInfoList(module, true);
                //store the info
                structRep.SaveInformationList(module, true);

                //store all geometries
                foreach (Geometry geo in module.Geometries)
                {
                    // A LinkOnly geometry keeps its existing ID and is only linked. Any other
                    // geometry is saved first and its returned ID is used for the link.
                    int geoId = geo.ID;
                    if (!geo.LinkOnly)
                    {
                        geoId = geoRep.SaveGeometry(geo, true);
                    }
                    // The module ID is the parent and the geometry ID is the child, the same order
                    // as the node 3 link above.
                    structRep.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, geoId, StructureEnums.TableNames.Node);
                }

                //store all channels
                foreach (Channel channel in module.Channels)
                {
                    // Each channel is saved, or created if its ID is -1, before it is linked as a
                    // child of the module.
                    int chanID = this.SaveChannel(channel, true);
                    structRep.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, chanID, StructureEnums.TableNames.Node);
                }
                // Commits before returning the ID. Any exception above skips this line and reaches
                // the rollback.
                this.EndTransaction();
                return module.ID;
                }
                catch
                {
                    // Undoes every write made since BeginTransaction and then rethrows the
                    // original exception unchanged. On a failed save, module.ID may already hold
                    // the new node ID even though that node was rolled back.
                    this.RollBackTransaction();
                    throw;
                }
            }
            //edit module if modified
            else 
            {
                // The edit path uses the same transaction pattern as the create path, but it
                // rebuilds the links instead of creating the node.
                BeginTransaction();
                try
                {

                // Update languageDependent info links.
                structRep.DeleteAllLangDepInfoLinks(module.ID, true);
                // Old links are deleted before the current lists are saved, so entries removed
                // from the module object do not stay linked.
                structRep.SaveLangDepInfoList(module, true);

                // Update informations. 
                structRep.DeleteAllInfoLinks(module.ID, true);
                structRep.SaveInformationList(module, true);

                // Update geometries.
                structRep.DeleteAllNodeLinks(module.ID, true);

                // After DeleteAllNodeLinks, geometry and channel links exist only for the items
                // currently in the module's Geometries and Channels lists.
                foreach (Geometry geo in module.Geometries)
                {
                    int geoId = geo.ID;
                    if (!geo.LinkOnly)
                    {
                        geoId = geoRep.SaveGeometry(geo, true);
                    }
                    structRep.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, geoId, StructureEnums.TableNames.Node);
                }

                //store all channels
                foreach (Channel channel in module.Channels)
                {
                    // Existing channels (ID other than -1) go through the edit branch of
                    // SaveChannel, which rebuilds their own links the same way.
                    int chanID = this.SaveChannel(channel, true);
                    structRep.CreateLinkIfNotExists(module.ID, StructureEnums.TableNames.Node, chanID, StructureEnums.TableNames.Node);
                }
                // Runs only on the edit path, after all links have been rebuilt, so the cleanup
                // sees the final link state before the commit.
                structRep.CleanUpDatabase(true);
                EndTransaction();
                return module.ID;
                }
                catch
                {
                    RollBackTransaction();
                    throw;
                }
            }
        
        }
        /// <summary>
        /// Deletes a node link and tries to remove all orphaned nodes.
        /// </summary>
        /// <param name="moduleID">Id of the node link to delete.</param>
        public void DeleteModule(int moduleID, bool transaction)
        {
            // DeleteModule opens no transaction of its own. The flag is only passed on, so a
            // caller needing atomicity must wrap the call.
            StructureRepository structRep = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();
            GeometryRepository geoRep = Locator.Resolve<GeometryRepository>();

            // Delete all node links.
            structRep.DeleteNodeLinks(moduleID, transaction);
            // Cleanup runs after the links are deleted, so nodes the module left without links can
            // be found in the same call.
            structRep.CleanUpDatabase(transaction);
        }

        /// <summary>
        /// Returns an module from the database with all informations and geometries link.
        /// </summary>
        /// <param name="moduleID">The id of the module.</param>
        /// <param name="langID">The language to return the data in.</param>
        /// <param name="transaction">Determines if the query is executed as a transaction.</param>
        /// <returns>The module with the corresponding data.</returns>
        public Module GetModule(int moduleID, int langID, bool transaction)
        {
            // The module is assembled from separate queries, each passing the same transaction
            // flag.
            StructureRepository structRep = Locator.Resolve<StructureRepository>();
            GeometryRepository geoRep = Locator.Resolve<GeometryRepository>();

            // Only NodeSubType is read back from the database. Channels are loaded in full through
            // GetChannelList, so one GetModule call queries each channel separately.
            return new Module
            {
                NodeSubType = structRep.GetNodeSubTypeId(moduleID, transaction),
                ID = moduleID,
                Infos = structRep.GetInformationList(moduleID, transaction),
                LangDepInfos = structRep.GetLanguageDependentInformationList(moduleID, langID, transaction),
                Geometries = geoRep.GetGeometryList(moduleID, langID, transaction),
                Channels = GetChannelList(moduleID, langID, transaction),
            };
        }

        /// <summary>
        /// Mirrors GetModule for a single channel. It also reads the channel's files and has no
        /// sub-channels.
        /// </summary>
        private Channel GetChannel(int channelID, int langID, bool transaction)
        {
            StructureRepository structRep = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();
            GeometryRepository geoRep = Locator.Resolve<GeometryRepository>();

            // The Channel is built the same way as a module in GetModule, with Files in place of
            // Channels.
            return new Channel
            {
                NodeSubType = structRep.GetNodeSubTypeId(channelID, transaction),
                ID = channelID,
                Infos = structRep.GetInformationList(channelID, transaction),
                LangDepInfos = structRep.GetLanguageDependentInformationList(channelID, langID, transaction),
                Geometries = geoRep.GetGeometryList(channelID, langID, transaction),
                Files = fileRep.GetFileList(channelID, transaction),
            };
        }

        /// <summary>
        /// Creates the channel if its ID is -1, otherwise rebuilds its links. Returns the channel
        /// ID so the caller can link it under the module.
        /// </summary>
        private int SaveChannel(Channel channel, bool transaction)
        {
            // The transaction flag is passed through to every call, but no transaction is begun
            // here; SaveModule's open transaction is relied on.
            StructureRepository structRep = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();
            GeometryRepository geoRep = Locator.Resolve<GeometryRepository>();
            // Save a new channel.
            if (channel.ID == -1)
            {
                // Create a node in the database and set the channel's new ID.
                channel.ID = structRep.CreateNewNode(channel.NodeType, channel.NodeSubType, String.Empty, transaction);

                // Store the language dependent info.
                structRep.SaveLangDepInfoList(channel, transaction);

                // Store the info.
                structRep.SaveInformationList(channel, transaction);

                // Geometry handling matches SaveModule: LinkOnly geometries are linked by their
                // existing ID, all others are saved first.
                foreach (Geometry geo in channel.Geometries)
                {
                    int geoId = geo.ID;
                    if (!geo.LinkOnly)
                    {
                        // SaveGeometry's returned ID replaces geo.ID for the link, so a geometry
                        // that is new here gets linked under its stored ID.
                        geoId = geoRep.SaveGeometry(geo, transaction);
                    }
                    structRep.CreateLinkIfNotExists(channel.ID, StructureEnums.TableNames.Node, geoId, StructureEnums.TableNames.Node);
                }
                
                //store all files
                fileRep.SaveFileList(channel.ID, channel.Files, transaction);

                // channel.ID was overwritten by CreateNewNode above, so the caller receives the
                // new node ID.
                return channel.ID;
            }
            // Edit channel if modified.
            else
            {
                // Update languageDependent info links.
                structRep.DeleteAllLangDepInfoLinks(channel.ID, transaction);
                // Same delete-then-save order as for modules, so stale language-dependent entries
                // are unlinked.
                structRep.SaveLangDepInfoList(channel, transaction);

                // Update informations.
                structRep.DeleteAllInfoLinks(channel.ID, transaction);
                structRep.SaveInformationList(channel, transaction);

                // Update geometries.
                structRep.DeleteAllNodeLinks(channel.ID, transaction);

                // DeleteAllNodeLinks on the channel ran just before, so only the geometries
                // currently on the channel are linked again.
                foreach (Geometry geo in channel.Geometries)
                {
                    int geoId = geo.ID;
                    if (!geo.LinkOnly)
                    {
                        // As on the create path, a geometry that is not LinkOnly is saved again,
                        // and its returned ID is the one linked.
                        geoId = geoRep.SaveGeometry(geo, transaction);
                    }
                    structRep.CreateLinkIfNotExists(channel.ID, StructureEnums.TableNames.Node, geoId, StructureEnums.TableNames.Node);
                }

                //save all files
                fileRep.SaveFileList(channel.ID, channel.Files, transaction);
                // No CleanUpDatabase call here; for channels saved through SaveModule, the
                // module's edit path runs the cleanup once at the end.
                return channel.ID;
            }
        }

        /// <summary>
        /// Returns a channel list.
        /// </summary>
        /// <param name="nodeID">The parent node ID.</param>
        /// <param name="langID">The language the data should be returned in.</param>
        /// <param name="transaction">Determines if the query is executed as a transaction.</param>
        public List<Channel> GetChannelList(int nodeID, int langID, bool transaction)
        {
            // Channels are found as sub-nodes of the parent filtered by the number passed to
            // GetSubNodes.
            StructureRepository structRep = Locator.Resolve<StructureRepository>();

            List<Channel> channels = new List<Channel>();

            // Each returned node leads to a full GetChannel load, so the number of queries grows
            // with the number of channels.
            List<Node> nodeList = structRep.GetSubNodes(nodeID, 24, transaction);
            foreach (Node node in nodeList)
            {
                channels.Add(GetChannel(node.Id, langID, transaction));
            }
            return channels;
        }

        /// <summary>
        /// Returns only the rows of the full module list whose ID is in nodeIds, in the order of
        /// nodeIds.
        /// </summary>
        public DataTable GetModuleList(int langID, List<int> nodeIds, bool transaction)
        {
            // The full list is built first, so deleted modules are already removed and cannot be
            // picked here.
            DataTable originalTable = GetModuleList(langID, transaction);
            // Clone copies only the columns, so the result starts empty with the same ID, Name and
            // Used layout.
            DataTable tableOfOneRecord = originalTable.Clone();
            // An empty nodeIds gives an empty table, not the full list. Both branches return the
            // same table.
            if (nodeIds.Count > 0)
            {
                // Outer loop over the requested IDs. A duplicate ID adds its row twice, and an
                // unknown ID adds nothing. For example, nodeIds {7, 5} with rows for 5 and 7
                // returns 7 first, then 5.
                foreach (int id in nodeIds)
                {
                    foreach (DataRow row in originalTable.Rows)
                    {
                        if (Convert.ToInt32(row["ID"]) == id)
                        {
                            // ItemArray copies the values, because a DataRow that belongs to one
                            // table cannot be added to another.
                            tableOfOneRecord.Rows.Add(row.ItemArray);
                        }
                    }
                }
                return tableOfOneRecord;
            }
            else
            {
                return tableOfOneRecord;
            }
        }
        /// <summary>
        /// Lists modules as rows of ID, Name and Used for one language, then adjusts Used and drops
        /// rows marked deleted.
        /// </summary>
        public DataTable GetModuleList(int langID, bool transaction)
        {
            // Parameters are bound by name to the [Name:] placeholders in the query below.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter paramNodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", System.Data.OleDb.OleDbType.Integer, 23);
            OleDatabaseCommandParameter paramNodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", System.Data.OleDb.OleDbType.Integer, 32);
            OleDatabaseCommandParameter paramLangID = new OleDatabaseCommandParameter("LangID", System.Data.OleDb.OleDbType.Integer, langID);
            OleDatabaseCommandParameter paramLDIType = new OleDatabaseCommandParameter("LDIType", System.Data.OleDb.OleDbType.Integer, 0);

            paramList.Add(paramNodeTypeID);
            paramList.Add(paramNodeSubTypeID);
            paramList.Add(paramLangID);
            paramList.Add(paramLDIType);

            // The RIGHT JOIN keeps nodes that have no parent link. Count(NodeLink.ChildID) skips
            // the NULLs, so such nodes get Used 0. The LEFT(...) expression is repeated in GROUP
            // BY so it can be selected, and the filters are in HAVING because they use grouped
            // columns.
            DataTable GETInfos = ExecuteDBQuery(@"SELECT Node.ID, LEFT(LanguageDependentInfo.Content, 65000) AS Name, Count(NodeLink.ChildID) AS Used
            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID
            GROUP BY Node.ID, LEFT(LanguageDependentInfo.Content, 65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID
            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]", paramList, transaction);

            // Used counts how many parent links point at each module node.
            int rowCount = GETInfos.Rows.Count;
            //First find all modules that are used exactly once.
            List<int> childModules = new List<int>();
            for (int i = 0; i < rowCount; i++)
            {
                int id = Convert.ToInt32(GETInfos.Rows[i]["ID"]);
                int used = Convert.ToInt32(GETInfos.Rows[i]["Used"]);
                // Only modules with exactly one parent link are checked. A module with two or more
                // links keeps its count.
                if (used == 1)
                {
                    childModules.Add(id);
                }
            }
            if (childModules.Count > 0)
            {
                //Find which of these modules are linked directly below the modules directory.
                string sql = string.Empty;
                // The IN list is built from integers only, so it holds digits and commas; for {12,
                // 40} it becomes "12,40".
                foreach (int ids in childModules)
                {
                    sql = sql + ids.ToString() + ",";
                }
                // Removes the trailing comma left by the loop. The list is never empty here
                // because of the Count check above.
                sql = sql.TrimEnd(',');
                // Returns which of those single-linked modules have node 3 as their parent, the
                // same node SaveModule links new modules under.
                string whatismyname = @"SELECT NodeLink.ChildID AS ID
                        FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
                        WHERE ((NodeLink.ParentID=3) AND (NodeLink.ChildID In (" + sql + ")))";
                DataTable found = ExecuteDBQuery(whatismyname, null, transaction);
                int count = found.Rows.Count;
                // Each hit means the module's only link is its directory entry, so its Used is set
                // to 0. Example: a module linked only from node 3 shows Used 0, while one also
                // linked from another node keeps Used 2.
                for (int i = 0; i < count; i++)
                {
                    int id = Convert.ToInt32(found.Rows[i]["ID"]);
                    //Set the "Used" for all the found modules to 0.
                    foreach (DataRow row in GETInfos.Rows)
                    {
                        if(Convert.ToInt32(row["ID"]) == id)
                        {
                            // Index 2 is the Used column by its position in the SELECT. The whole
                            // ItemArray is read, changed and assigned back.
                            object[] test = row.ItemArray;
                            test[2] = 0;
                            row.ItemArray = test;
                        }
                    }
                }
            }
            //Remove modules that do have deleted status.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // These values select information rows with type 8 and content "0", which the comment
            // above calls deleted status.
            OleDatabaseCommandParameter paramInfoType = new OleDatabaseCommandParameter("InfoType", System.Data.OleDb.OleDbType.Integer, 8);
            OleDatabaseCommandParameter paramStatusDeleted = new OleDatabaseCommandParameter("StatusDeleted", System.Data.OleDb.OleDbType.VarWChar, Convert.ToString(0));
            paramList2.Add(paramInfoType);
            paramList2.Add(paramStatusDeleted);

            DataTable GETDeleted = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", paramList2, transaction);
            // Rows are collected first and removed afterwards, because removing from GETInfos.Rows
            // while enumerating it throws.
            List<DataRow> rowsToRemove = new List<DataRow>();
            foreach (DataRow row in GETInfos.Rows)
            {
                foreach (DataRow deletedRow in GETDeleted.Rows)
                {
                    // The inner loop stops at the first match, so each row is added to the removal
                    // list at most once.
                    if (Convert.ToInt32(row["ID"]) == Convert.ToInt32(deletedRow["ID"]))
                    {
                        rowsToRemove.Add(row);
                        break;
                    }
                }
            }
            foreach (DataRow removedRow in rowsToRemove)
            {
                GETInfos.Rows.Remove(removedRow);
            }
            // The returned table keeps the Used values adjusted above.
            return GETInfos;
        }

        /// <summary>
        /// Runs the same two queries as GetModuleList, but keeps only the rows that match the
        /// deleted status. Used is not adjusted, so it stays the raw link count.
        /// </summary>
        public DataTable GetDeletedModuleList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter paramNodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", System.Data.OleDb.OleDbType.Integer, 23);
            OleDatabaseCommandParameter paramNodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", System.Data.OleDb.OleDbType.Integer, 32);
            OleDatabaseCommandParameter paramLangID = new OleDatabaseCommandParameter("LangID", System.Data.OleDb.OleDbType.Integer, langID);
            OleDatabaseCommandParameter paramLDIType = new OleDatabaseCommandParameter("LDIType", System.Data.OleDb.OleDbType.Integer, 0);

            paramList.Add(paramNodeTypeID);
            paramList.Add(paramNodeSubTypeID);
            paramList.Add(paramLangID);
            paramList.Add(paramLDIType);

            // Same query and parameters as in GetModuleList, so both lists cover the same modules
            // before filtering.
            DataTable GETInfos = ExecuteDBQuery(@"SELECT Node.ID, Left(LanguageDependentInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used
            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID
            GROUP BY Node.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID
            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]", paramList, transaction);

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paramInfoType = new OleDatabaseCommandParameter("InfoType", System.Data.OleDb.OleDbType.Integer, 8);
            OleDatabaseCommandParameter paramStatusDeleted = new OleDatabaseCommandParameter("StatusDeleted", System.Data.OleDb.OleDbType.VarWChar, Convert.ToString(0));
            paramList2.Add(paramInfoType);
            paramList2.Add(paramStatusDeleted);

            DataTable GETDeleted = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", paramList2, transaction);
            List<DataRow> rowsToRemove = new List<DataRow>();
            foreach (DataRow row in GETInfos.Rows)
            {
                // Inverse of GetModuleList's filter: a row is kept only if its ID appears among
                // the deleted-status IDs.
                bool remove = false;
                foreach (DataRow deletedRow in GETDeleted.Rows)
                {
                    if (Convert.ToInt32(row["ID"]) == Convert.ToInt32(deletedRow["ID"]))
                    {
                        remove = true;
                        break;
                    }
                }
                // Rows with no deleted match go on the removal list; the removal happens after the
                // loop for the same enumeration reason.
                if (remove == false)
                {
                    rowsToRemove.Add(row);
                }
            }
            foreach (DataRow removedRow in rowsToRemove)
            {
                GETInfos.Rows.Remove(removedRow);
            }
            return GETInfos;
        }

        /// <summary>
        /// Depth-first walk from NodeID. It returns the IDs of module nodes found beneath it,
        /// without duplicates, in discovery order.
        /// </summary>
        public List<int> SearchModuleNodes(int NodeID, bool transaction)
        {
            StructureRepository structRep = Locator.Resolve<StructureRepository>();

            List<int> ReturnList = new List<int>();
            // GetSubNodes is called here without a type filter, so every child node is visited.
            List<Node> test = structRep.GetSubNodes(NodeID, transaction);
            foreach (Node node in test)
            {
                // A node that is not a module is only a path to search through: its subtree is
                // searched and only the module IDs found there are kept.
                if (node.Type != StructureEnums.NodeTypes.Modules)
                {
                    foreach(int nodeChild in SearchModuleNodes(node.Id, transaction))
                    {
                        // Contains keeps each ID once when several paths lead to the same module.
                        if (!ReturnList.Contains(nodeChild))
                        {
                            ReturnList.Add(nodeChild);
                        }

                    }
                    continue;
                }
                // Module nodes are collected but not searched further, so modules below another
                // module are not returned.
                if (node.Type == StructureEnums.NodeTypes.Modules)
                { 
                    if (!ReturnList.Contains(node.Id))
                    {
                        ReturnList.Add(node.Id);
                    }
                }
                
            }
            return ReturnList;
        }
    }
}
