/*
 * Stores and reads a tree of nodes and the records attached to them in an OLE DB database. Nodes
 * are joined parent to child through NodeLink. Information and LanguageDependentInfo rows hang off
 * nodes through InformationLink and LanguageDependentInfoLink, and rows of any other table go
 * through the generic Link table, keyed by the child table's enum value. Every method builds SQL
 * text with [Name:] placeholders plus a parameter collection and hands both, with a transaction
 * flag, to the inherited ExecuteDBQuery or ExecuteDBNonQuery. New rows get MAX+1 ids from
 * GetNextFreeId, and the save methods reuse an identical existing row before inserting one.
 * Maintenance methods find and delete orphan rows, rewrite the enum lookup tables and compact the
 * database file.
 */
using Dial.Data.OleDatabases;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Structure.Repositories {
    /// <summary>
    /// Keeps no fields of its own. Everything it uses, such as _dbi, the static DBMSType and the
    /// query and transaction helpers, comes from DataRepository, so several instances over the same
    /// dbi act on the same connection state.
    /// </summary>
    internal class StructureRepository : DataRepository {
        /// <summary>
        /// Only hands the dbi to the base class; nothing is opened or queried here.
        /// </summary>
        public StructureRepository(DBI.DBI dbi) : base(dbi)
        {
        }

        /// <summary>
        /// Leaves the type name at "0" and the transaction flag at true by going through the
        /// six-argument overload, which in turn calls the seven-argument CreateLink that does the
        /// work.
        /// </summary>
        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId,
                                StructureEnums.TableNames childTable, int sortNo)
        {
            CreateLink(parentId, parentTable, childId, childTable, sortNo, true);
        }

        /// <summary>
        /// Create a link between information
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="parentTable"></param>
        /// <param name="childId"></param>
        /// <param name="childTable"></param>
        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId,
                                StructureEnums.TableNames childTable)
        {
            // Links with sort number 0, type name "0" and the transaction flag set, so the new row
            // sorts together with every other link that was created without an explicit position.
            CreateLink(parentId, parentTable, childId, childTable, 0, true);
        }

        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId,
                                StructureEnums.TableNames childTable, string typeName)
        {
            // Null and empty both become "0", the same default the overloads without a type name
            // pass in. A row written here then matches a later CheckLinkInDb call, which makes the
            // same replacement.
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = "0";
            }

            CreateLink(parentId, parentTable, childId, childTable, 0, typeName, true);
        }
        /// <summary>
        /// Create multiple links between information
        /// </summary>
        /// <param name="parentIDs"></param>
        /// <param name="childIDs"></param>
        /// <param name="childTableName"></param>
        /// <param name="transaction"></param>
        public void CreateLinks(List<int> parentIDs, List<int> childIDs, StructureEnums.TableNames childTableName, bool transaction)
        {
            // Crosses every parent with every child, so 2 parents and 3 children mean 6 existence
            // checks and at most 6 inserts. The parent table is always Node, and the check and the
            // insert both use the default type name "0".
            foreach (int parentID in parentIDs)
            {
                foreach (int childID in childIDs)
                {
                    // Pairs that are already linked are skipped, so calling this twice with the
                    // same lists adds no second row. CreateLink would throw if its insert did not
                    // report exactly one row.
                    if (!CheckLinkInDb(parentID, StructureEnums.TableNames.Node, childID, childTableName, transaction))
                    {
                        CreateLink(parentID, StructureEnums.TableNames.Node, childID, childTableName, 0, transaction);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the default type name "0". For every child table except
        /// LanguageDependentInformation the type name has no effect on the insert.
        /// </summary>
        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId, StructureEnums.TableNames childTable, 
            int sortNo, bool transaction)
        {
            CreateLink(parentId, parentTable, childId, childTable, sortNo, "0", transaction);
        }

        /// <summary>
        /// Runs inside the transaction. Unlike the five-argument overload with a string, it hands
        /// typeName to the insert without replacing null or empty with "0".
        /// </summary>
        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId,
                                StructureEnums.TableNames childTable, int sortNo, string typeName)
        {
            CreateLink(parentId, parentTable, childId, childTable, sortNo, typeName, true);
        }

        /// <summary>
        /// Create a link between information
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="parentTable"></param>
        /// <param name="childId"></param>
        /// <param name="childTable"></param>
        /// <param name="sortNo"></param>
        /// <param name="typeName"></param>
        /// <param name="transaction"></param>
        public void CreateLink(int parentId, StructureEnums.TableNames parentTable, int childId, 
            StructureEnums.TableNames childTable, int sortNo, string typeName, bool transaction)
        {
            string query;

            // The enum value is the number stored as ChildTableNameID in the generic Link table,
            // so it must match the rows of the TableName table that ImportTableNames writes from
            // the same enum.
            int childTableId = (int)childTable;

            // These two flags decide which of the five link tables receives the row, together with
            // the switch below.
            bool isParentTableNode = parentTable == StructureEnums.TableNames.Node;
            bool isChildTableLanguageDependentInfo = childTable == StructureEnums.TableNames.LanguageDependentInformation;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters;
            // A parent other than Node is allowed only for a LanguageDependentInformation child.
            // That pair goes to PropertyTranslation, which records which table the parent belongs
            // to. Any other table combination with a non-Node parent throws before anything is
            // written.
            if (!isParentTableNode)
            {
                if (!isChildTableLanguageDependentInfo)
                {
                    throw new Exception("Invalid parent table.");
                }

                // PropertyTranslation stores the parent table's enum value next to the parent id,
                // because here parent ids from different tables share one column. typeName is not
                // stored on this path.
                query =
                    "INSERT INTO PropertyTranslation (ParentTableID, ParentID, LanguageDependentInfoID, SortNo) " +
                    "VALUES ([ParentTable:], [ParentID:], [ChildID:], [SortNo:])";
                parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentTable", OleDbType.Integer, (int) parentTable),
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId),
                                    new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo)
                                };
            }
            else
            {
                // Information, LanguageDependentInformation and Node children have their own link
                // tables. Every other child table falls to the default branch and the shared Link
                // table.
                switch (childTable)
                {
                    case StructureEnums.TableNames.Information:
                        query = "INSERT INTO InformationLink (ParentID, ChildID, SortNo) VALUES ([ParentID:], [ChildID:], [SortNo:])";
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                    {
                                        new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                        new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId),
                                        new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo)
                                    };
                        break;
                    case StructureEnums.TableNames.LanguageDependentInformation:
                        // Only this link table has a TypeName column. One node can therefore link
                        // the same language dependent record several times, once for each type
                        // name, and CheckLinkInDb tells those rows apart by it.
                        query = "INSERT INTO LanguageDependentInfoLink (ParentID, ChildID, SortNo, TypeName) " +
                               "VALUES ([ParentID:], [ChildID:], [SortNo:], [TypeName:])";
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                    {
                                        new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                        new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId),
                                        new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo),
                                        new OleDatabaseCommandParameter("TypeName", OleDbType.Char, typeName)
                                    };
                        break;
                    case StructureEnums.TableNames.Node:
                        query = "INSERT INTO NodeLink (ParentID, ChildID, SortNo) VALUES ([ParentID:], [ChildID:], [SortNo:])";
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                    {
                                        new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                        new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId),
                                        new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo)
                                    };
                        break;
                    default:
                        // Link holds children from many tables whose ids can overlap, so
                        // ChildTableNameID is stored to say which table ChildID refers to. For
                        // example, Information id 5 and LampMF id 5 stay apart.
                        query = "INSERT INTO Link (ParentID, ChildID, ChildTableNameID, SortNo) VALUES ([ParentID:], [ChildID:], [ChildTableID:], [SortNo:])";
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                    {
                                        new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                        new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId),
                                        new OleDatabaseCommandParameter("ChildTableID", OleDbType.Integer, childTableId),
                                        new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo)
                                    };
                        break;
                }
            }

            // The insert must report exactly one affected row, otherwise a plain Exception is
            // thrown. Callers that may meet an existing link use CreateLinkIfNotExists, which
            // checks first.
            if (ExecuteDBNonQuery(query, parameters, transaction) != 1)
            {
                throw new Exception("Failed to create link.");
            }
        }

        /// <summary>
        /// Checks with type name "0". For Information, Node and generic Link children the type name
        /// is ignored, because only the LanguageDependentInfoLink query filters on it.
        /// </summary>
        public bool CheckLinkInDb(int parentId, StructureEnums.TableNames parentTable, int childId, 
            StructureEnums.TableNames childTable, bool transaction)
        {
            return CheckLinkInDb(parentId, parentTable, childId, childTable, "0", transaction);
        }

        public bool CheckLinkInDb(int parentId, StructureEnums.TableNames parentTable, int childId, 
            StructureEnums.TableNames childTable, string typeName, bool transaction)
        {
            // Only Node parents can be checked. A PropertyTranslation link, which CreateLink can
            // write, cannot be found here, so CreateLinkIfNotExists with a non-Node parent throws
            // before it inserts anything.
            bool isParentTableNode = parentTable == StructureEnums.TableNames.Node;
            if (!isParentTableNode)
            {
                throw new Exception("Invalid parent table.");
            }

            // Null and empty become "0", the value stored for links created without a type name,
            // so the comparison finds those rows.
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = "0";
            }

            string query;
            int childTableId = (int)childTable;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters;
            // Each branch reads the same table the matching CreateLink branch writes to, so a link
            // created through one path is found through the same path.
            switch (childTable)
            {
                case StructureEnums.TableNames.Information:
                    query = "SELECT ParentID FROM InformationLink WHERE ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId)
                                };
                    break;
                case StructureEnums.TableNames.LanguageDependentInformation:
                    // The type name is part of the match only here, because
                    // LanguageDependentInfoLink is the one table where the same parent and child
                    // can appear once for each type name.
                    query = "SELECT ParentID FROM  LanguageDependentInfoLink WHERE ParentID=[ParentID:] AND ChildID=[ChildID:] AND TypeName=[typeName:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId),
                                    new OleDatabaseCommandParameter("TypeName", OleDbType.Char, typeName)
                                };
                    break;
                case StructureEnums.TableNames.Node:
                    query = "SELECT ParentID FROM  NodeLink WHERE ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId)
                                };
                    break;
                default:
                    // ChildTableNameID is part of the match because the Link table mixes child ids
                    // from several tables. Without it, a link to a row of another table with the
                    // same id would count.
                    query = "SELECT ParentID FROM Link WHERE ChildTableNameID=[ChildTableNameID:] AND ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, childTableId),
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentId),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId)
                                };
                    break;
            }
            // Only ParentID is selected because the number of rows is all that is used.
            DataTable links = ExecuteDBQuery(query, parameters, transaction);
            // Returns true only when exactly one row matches. No match gives false, and so would
            // two or more matching rows.
            return links.Rows.Count == 1;
        }

        /// <summary>
        /// Check-then-insert under one transaction flag. Because CheckLinkInDb accepts only Node
        /// parents, this throws for any other parent table even where CreateLink alone would write
        /// a PropertyTranslation row.
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, StructureEnums.TableNames parentTable, int childId, 
            StructureEnums.TableNames childTable, int sortNo, string typeName, bool transaction)
        {
            if (!CheckLinkInDb(parentId, parentTable, childId, childTable, typeName,
                                                      transaction))
            {
                this.CreateLink(parentId, parentTable, childId, childTable, sortNo, typeName, transaction);
            }
        }
        /// <summary>
        /// Defaults to sort number 0 and the transaction flag; the six-argument overload then adds
        /// type name "0".
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, StructureEnums.TableNames parentTable, int childId,
            StructureEnums.TableNames childTable)
        {
            this.CreateLinkIfNotExists(parentId, parentTable, childId, childTable, 0, true);
        }
        /// <summary>
        /// Keeps the caller's type name but uses sort number 0 and the transaction flag, going
        /// straight to the seven-argument version.
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, StructureEnums.TableNames parentTable, int childId,
            StructureEnums.TableNames childTable, string typeName)
        {
            this.CreateLinkIfNotExists(parentId, parentTable, childId, childTable, 0, typeName, true);
        }

        /// <summary>
        /// Adds the default type name "0" and passes the caller's transaction flag unchanged.
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, StructureEnums.TableNames parentTable, int childId, 
            StructureEnums.TableNames childTable, int sortNo, bool transaction)
        {
            CreateLinkIfNotExists(parentId, parentTable, childId, childTable, sortNo, "0", transaction);
        }

        /// <summary>
        /// Same as the overload above, with the transaction flag fixed to true.
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, StructureEnums.TableNames parentTable, int childId,
            StructureEnums.TableNames childTable, int sortNo)
        {
            this.CreateLinkIfNotExists(parentId, parentTable, childId, childTable, sortNo, true);
        }

        /// <summary>
        /// Keeps both sort number and type name, and runs with the transaction flag set.
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, StructureEnums.TableNames parentTable, int childId,
            StructureEnums.TableNames childTable, int sortNo, string typeName)
        {
            this.CreateLinkIfNotExists(parentId, parentTable, childId, childTable, sortNo, typeName, true);
        }

        /// <summary>
        /// Takes the highest value of the column named ID.
        /// </summary>
        public int GetNextFreeId(string table, bool transaction) {
            return GetNextFreeId(table, "ID", transaction);
        }

        /// <summary>
        /// Returns one more than the largest value in idField, or 1 for an empty table. For
        /// example, a maximum of 41 gives 42. table and idField are pasted into the SQL text as
        /// written, so they must be real table and column names. The value is computed, not
        /// reserved, so it must be used for an insert before the next call or two callers get the
        /// same id.
        /// </summary>
        public int GetNextFreeId(string table, string idField, bool transaction)
        {
            int nextFreeId = 1;

            string query = "SELECT MAX(" + idField + ") AS MaxID FROM " + table;
            DataTable result = ExecuteDBQuery(query, null, transaction);
            // MAX over an empty table still returns one row, holding DBNull, so the null test is
            // what leaves the result at 1.
            if (result.Rows.Count > 0 && result.Rows[0]["MaxID"] != DBNull.Value)
            {
                nextFreeId = Convert.ToInt32(result.Rows[0]["MaxID"]) + 1;
            }

            return nextFreeId;
        }

        /// <summary>
        /// Ids are counted separately for each DialDefined value. If rows with DialDefined 1 reach
        /// 7 and rows with DialDefined 0 reach 500, asking for 1 returns 8.
        /// </summary>
        public int GetNextFreeId(string table, int dialDefined, bool transaction)
        {
            int nextFreeId = 1;

            string query = "SELECT MAX(ID) AS MaxID FROM " + table + " WHERE DialDefined=[DialDefined:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined)
                    };
            DataTable result = ExecuteDBQuery(query, parameters, transaction);
            if (result.Rows.Count > 0 && result.Rows[0]["MaxID"] != DBNull.Value)
            {
                nextFreeId = Convert.ToInt32(result.Rows[0]["MaxID"]) + 1;
            }

            return nextFreeId;
        }

        /// <summary>
        /// Get the node type for the given node id
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public int GetNodeTypeId(int nodeId, bool transaction)
        {
            // -1 stays as the answer when no Node row has this id. A row whose NodeTypeID is null
            // makes Convert.ToInt32 throw instead of returning -1.
            int type = -1;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId));
            DataTable result = ExecuteDBQuery("SELECT Node.ID, Node.NodeTypeID FROM Node WHERE Node.ID=[NodeID:]", parameters, transaction);
            if (result.Rows.Count > 0)
            {
                type = Convert.ToInt32(result.Rows[0]["NodeTypeID"]);
            }

            return type;
        }

        /// <summary>
        /// Get the node subtype for the given node id
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public int GetNodeSubTypeId(int nodeId, bool transaction)
        {
            // Works like GetNodeTypeId but reads NodeSubTypeID; -1 means no Node row has this id.
            int type = -1;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId));
            DataTable result = ExecuteDBQuery("SELECT Node.ID, Node.NodeSubTypeID FROM Node WHERE Node.ID=[NodeID:]", parameters, transaction);
            if (result.Rows.Count > 0)
            {
                type = Convert.ToInt32(result.Rows[0]["NodeSubTypeID"]);
            }

            return type;
        }

        /// <summary>
        /// Deletes orphan nodes in passes until none are left and returns how many were removed.
        /// Several passes are needed because deleting an orphan also deletes the NodeLink rows
        /// where it is the parent, which can leave its children without a parent. For a chain
        /// 20→21→22 where nothing links to 20, the passes remove 20, then 21, then 22, a fourth
        /// pass finds nothing, and the method returns 3.
        /// </summary>
        public int CleanUpDatabase(bool transaction)
        {
            int orphanNodesCount = 0;

            bool finished = false;
            while (!finished)
            {
                // No BackgroundWorker is passed. The list in AdditionalInfo is what drives the
                // loop.
                CheckInfo checkInfo = CheckUnusedNodes(null, transaction);
                var orphanNodeIdsList = (List<int>)checkInfo.AdditionalInfo;
                if (orphanNodeIdsList.Count == 0)
                {
                    finished = true;
                    continue;
                }

                // All link rows where the node is the parent go first (NodeLink, InformationLink,
                // LanguageDependentInfoLink, Link), then the Node row itself. Children released
                // here become orphans for the next pass.
                foreach (int nodeId in orphanNodeIdsList)
                {
                    DeleteAllNodeLinks(nodeId, transaction);
                    DeleteAllInfoLinks(nodeId, transaction);
                    DeleteAllLangDepInfoLinks(nodeId, transaction);
                    DeleteLinks(nodeId, transaction);
                    DeleteNode(nodeId, transaction);
                    orphanNodesCount++;
                }
            }

            // Article rows that no link points to are removed after the node loop, once the Link
            // rows of deleted nodes are gone. The number of articles deleted is not added to the
            // returned count.
            CleanUpArticleInfos(transaction);

            return orphanNodesCount;
        }
        

        /// <summary>
        /// Deletes Article rows that no Link row points to with ChildTableNameID 0 and returns the
        /// number of rows deleted.
        /// </summary>
        public int CleanUpArticleInfos(bool transaction)
        {
            // A LEFT JOIN followed by "Link.ChildID Is Null" keeps only the Article rows with no
            // matching link row; the table id condition sits in the join, so links from other
            // tables do not count.
            string query =
            "SELECT Article.ID\r\n" + 
            "            FROM Article LEFT JOIN Link ON (Article.ID = Link.ChildID AND Link.ChildTableNameID=[TableNameID:]) \r\n" + 
            "            WHERE Link.ChildID Is Null";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, 0));

            DataTable result = ExecuteDBQuery(query, parameters, transaction);
            int numberArticleInfo = result.Rows.Count;
            List<int> infoIds = new List<int>();
            for (int i = 0; i < numberArticleInfo; i++)
            {
                infoIds.Add(Convert.ToInt32(result.Rows[i]["ID"]));
            }

            var nRowsChanged = 0;
            // Without this check an empty list would produce "in ()", which is not valid SQL; no
            // query runs and 0 is returned.
            if(infoIds.Count > 0)
            {
                // Joins the ids into a comma-separated list: ids 3, 8 and 15 give "3,8,15," and
                // TrimEnd then drops the last comma. The ids come from Convert.ToInt32, so the
                // text holds only digits, minus signs and commas.
                string infoStr = infoIds.Aggregate(string.Empty, (current, num) => (current + num + ","));
                infoStr = infoStr.TrimEnd(',');
                query = "DELETE * FROM Article WHERE Article.ID in (" + infoStr + ")";

                nRowsChanged = ExecuteDBNonQuery(query, null, transaction);
            }

            return nRowsChanged;
        }

        /// <summary>
        /// Finds nodes that no NodeLink row lists as a child. CleanUpDatabase depends on
        /// AdditionalInfo always being a list when the connection is open, even an empty one. When
        /// the connection is not open, the CheckInfo comes back with neither Result nor
        /// AdditionalInfo set.
        /// </summary>
        public CheckInfo CheckUnusedNodes(BackgroundWorker worker, bool transaction)
        {
            CheckInfo checkInfo = new CheckInfo();

            //if the connection was successful
            if (_dbi.State == ConnectionState.Open)
            {
                //this query will retrieve any Node that is not linked to any other node
                string query = "SELECT Node.ID AS NodeID, NodeType.[Label] AS NodeType " +
                                "FROM NodeType INNER JOIN (Node LEFT JOIN NodeLink ON Node.[ID] = NodeLink.[ChildID]) ON NodeType.ID = Node.NodeTypeID " +
                                "WHERE (((Node.ID)>10) AND ((NodeLink.ChildID) Is Null))";
                // Nodes with ID 10 or below are never reported. The INNER JOIN with NodeType also
                // drops nodes whose NodeTypeID has no NodeType row, so those are never returned as
                // orphans either.
                DataTable result = ExecuteDBQuery(query, null, transaction);
                int countUnlinked = result.Rows.Count;

                List<int> orphanNodeList = new List<int>();

                //count unlinked nodes
                if (countUnlinked > 0)
                {
                    // Collects the ids in query order; that order decides the order in which
                    // CleanUpDatabase deletes them.
                    for (int i = 0; i < countUnlinked; i++)
                    {
                        int nodeId = Convert.ToInt32(result.Rows[i]["NodeID"]);
                        orphanNodeList.Add(nodeId);
                    }
                }
                //if there are no unlinked nodes, the operation is a success
                if (countUnlinked == 0)
                {
                    // The list is stored in both branches. Result tells whether it was empty: true
                    // means no orphans.
                    checkInfo.AdditionalInfo = orphanNodeList;
                    checkInfo.Result = true;
                }
                else
                {
                    checkInfo.AdditionalInfo = orphanNodeList;
                    checkInfo.Result = false;
                }
            }

            return checkInfo;
        }

        /// <summary>
        /// Removes only the Node row. Link rows that still name the node stay, so CleanUpDatabase
        /// deletes them before calling this.
        /// </summary>
        public void DeleteNode(int nodeId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, nodeId));
            ExecuteDBNonQuery("DELETE FROM Node WHERE ID=[ID:]", parameters, transaction);
        }

        /// <summary>
        /// Removes the links to the node's children; the children's own Node rows stay.
        /// </summary>
        public void DeleteAllNodeLinks(int parentId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, parentId));
            ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ParentID=[ID:]", parameters, transaction);
        }

        /// <summary>
        /// Only touches the shared Link table. Information and language dependent links have their
        /// own delete methods.
        /// </summary>
        public void DeleteLinks(int parentId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, parentId));
            ExecuteDBNonQuery("DELETE FROM Link WHERE ParentID=[ID:]", parameters, transaction);
        }

        /// <summary>
        /// Detaches every Information row from the node without deleting the Information rows,
        /// which CheckInformationOrphans can later find.
        /// </summary>
        public void DeleteAllInfoLinks(int nodeId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId));
            ExecuteDBNonQuery("DELETE FROM InformationLink WHERE ParentID=[NodeID:]", parameters, transaction);
        }

        /// <summary>
        /// Detaches the node's language dependent records for every type name; the
        /// LanguageDependentInfo rows stay and show up in CheckLangDepInfoOrphans.
        /// </summary>
        public void DeleteAllLangDepInfoLinks(int nodeId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId));
            ExecuteDBNonQuery("DELETE FROM LanguageDependentInfoLink WHERE ParentID=[NodeID:]", parameters, transaction);
        }

        /// <summary>
        /// Works on the child side, the opposite of DeleteAllNodeLinks. After this the node has no
        /// parent and, if its ID is above 10, CheckUnusedNodes reports it.
        /// </summary>
        public void DeleteNodeLinks(int childId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId));
            ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ChildID=[ChildID:]", parameters, transaction);           
        }

        /// <summary>
        /// Detaches the child from every parent except the listed ones. parentIds must hold at
        /// least one id, because Aggregate without a seed throws InvalidOperationException on an
        /// empty sequence.
        /// </summary>
        public void DeleteNodeLinksExceptFor(int childId, List<int> parentIds, bool transaction)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childId)
                };
            // One placeholder a parent: a list of ids bound as one text parameter matches no parent.
            for (int i = 0; i < parentIds.Count; i++)
            {
                parameters.Add(new OleDatabaseCommandParameter("ParentID" + i, OleDbType.Integer, parentIds[i]));
            }
            // Builds one placeholder per parent: parents 4 and 9 give "[ParentID0:],[ParentID1:]",
            // and the query becomes "ParentID NOT IN ([ParentID0:],[ParentID1:])", matching the
            // parameters added above.
            string parentIdList = parentIds.Select((x, i) => "[ParentID" + i + ":]").Aggregate((cur, next) => cur + "," + next);

            ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ChildID=[ChildID:] AND ParentID NOT IN (" + parentIdList + ")",
                              parameters, transaction);
        }

        /// <summary>
        /// Returns the node's language dependent records, one object per DialDefined, ID and type
        /// name, with langId's text as Content and the other languages in Translations. A nodeId of
        /// 0 or less returns an empty list without querying.
        /// </summary>
        public List<LanguageDependentInformation> GetLanguageDependentInformationList(int nodeId, int langId,
                                                                   bool transaction)
        {
            List<string> temp = new List<string>();
            List<LanguageDependentInformation> langDepInfos = new List<LanguageDependentInformation>();

            if (nodeId <= 0)
            {
                return langDepInfos;
            }

            // nodeId is an int, checked above to be positive, so pasting it into the text adds
            // only digits. Each record can come back several times, once for each LanguageID row
            // that shares its ID.
            string query =
                "SELECT ID, DialDefined, LanguageDependentInfoTypeID, LanguageID, Content, LanguageDependentInfoLink.TypeName\r\n" +
                "            FROM LanguageDependentInfoLink INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID\r\n" +
                "            WHERE LanguageDependentInfoLink.ParentID=" + nodeId;
            DataTable result = ExecuteDBQuery(query, null, transaction);

            int len = result.Rows.Count;

            // The first row for a key creates the object; later rows with the same key fill in
            // Content or Translations on that object.
            for (int i = 0; i < len; i++)
            {
                int id = Convert.ToInt32(result.Rows[i]["ID"]);
                int dialDefined = Convert.ToInt32(result.Rows[i]["DialDefined"]);
                int typeId = Convert.ToInt32(result.Rows[i]["LanguageDependentInfoTypeID"]);
                int lang = Convert.ToInt32(result.Rows[i]["LanguageID"]);
                // The text is trimmed, so leading and trailing spaces in the database are not part
                // of Content or of Translations.
                string content = ((string) result.Rows[i]["Content"]).Trim();
                string linkType = result.Rows[i]["TypeName"].ToString();

                // temp holds the keys seen so far, such as "1_42_0" for DialDefined 1, ID 42 and
                // type name "0"; List.Contains scans it linearly.
                if (!temp.Contains(dialDefined + "_" + id + "_" + linkType))
                {
                    // A row in the requested language becomes Content directly.
                    if (lang == langId)
                    {
                        langDepInfos.Add(new LanguageDependentInformation
                            {
                                ID = id, 
                                Content = content, 
                                InformationTypeID = typeId, 
                                DialDefined = dialDefined, 
                                LangID = lang, 
                                TypeName = linkType
                            });
                        temp.Add(dialDefined + "_" + id + "_" + linkType);
                    }
                    else
                    {
                        // A row in another language creates the object with LangID set to the
                        // requested language but no Content yet. Asking for language 2 with rows
                        // (7, lang 1, "A") then (7, lang 2, "B") gives Translations {1: "A"}
                        // first, then Content "B". If no language 2 row ever comes, Content stays
                        // at its default.
                        var langDepInfo = new LanguageDependentInformation
                            {
                                ID = id, 
                                InformationTypeID = typeId, 
                                DialDefined = dialDefined,
                                LangID = langId,
                                TypeName = linkType
                            };
                        langDepInfo.Translations.Add(lang, content);
                        langDepInfos.Add(langDepInfo);
                        temp.Add(dialDefined + "_" + id + "_" + linkType);
                    }
                }
                else
                {
                    // The object is found by the same three fields that make up the key, so every
                    // key in temp has a match. The exception marks the case where the two would
                    // disagree.
                    LanguageDependentInformation tempInfo = null;
                    foreach (LanguageDependentInformation infoItem in langDepInfos)
                    {
                        if (infoItem.ID == id && infoItem.DialDefined == dialDefined && infoItem.TypeName == linkType)
                        {
                            tempInfo = infoItem;
                            break;
                        }
                    }

                    if (tempInfo == null)
                    {
                        throw new NullReferenceException("LanguageDependentInformation is null");
                    }

                    // The requested language always overwrites Content. Other languages are stored
                    // only on their first row, so a repeated language keeps its first text and
                    // Dictionary.Add never sees a duplicate key.
                    if (lang == langId)
                    {
                        tempInfo.Content = content;
                    }
                    else if (!tempInfo.Translations.ContainsKey(lang))
                    {
                        tempInfo.Translations.Add(lang, content);
                    }
                }
            }

            return langDepInfos;
        }        

        /// <summary>
        /// Saves each language dependent record of baseObj and links it to baseObj.ID. A record
        /// with the same type, DialDefined, content and language is reused, so equal texts share
        /// one row among many nodes.
        /// </summary>
        public void SaveLangDepInfoList(BasicObject baseObj, bool transaction)
        {
            foreach (LanguageDependentInformation langDepInfo in baseObj.LangDepInfos)
            {
                // Whitespace-only type names also become "0", and the object itself is changed, so
                // the caller sees the stored value.
                if (string.IsNullOrWhiteSpace(langDepInfo.TypeName))
                {
                    langDepInfo.TypeName = "0";
                }

                int langDepInfoId = CheckLanguageDependentInformationInDB(langDepInfo, transaction);
                if (langDepInfoId == -1)
                {
                    // All language rows of one record share its ID, so MAX+1 over the whole table
                    // gives an ID not used by any language.
                    int nextLangDepInfoId = GetNextFreeId("LanguageDependentInfo", transaction);
                    langDepInfo.ID = nextLangDepInfoId;
                    // The insert is followed by the link. SaveLanguageDependentInformation runs
                    // its statements with the transaction flag true, whatever flag was passed
                    // here.
                    SaveLanguageDependentInformation(langDepInfo);
                    CreateLinkIfNotExists(baseObj.ID, StructureEnums.TableNames.Node, langDepInfo.ID, StructureEnums.TableNames.LanguageDependentInformation, langDepInfo.TypeName);
                }
                else
                {
                    // The existing row is linked; CreateLinkIfNotExists skips it when this node
                    // already links it under the same type name.
                    CreateLinkIfNotExists(baseObj.ID, StructureEnums.TableNames.Node, langDepInfoId, StructureEnums.TableNames.LanguageDependentInformation, langDepInfo.TypeName);
                    // An ID already set by the caller (1 or more) is kept even if it differs from
                    // the matching row's ID. Only a missing ID is filled in.
                    if(langDepInfo.ID < 1)
                    {
                        langDepInfo.ID = langDepInfoId;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the main row for info.LangID and, if SaveTranslations is set, one row for each
        /// translation under the same ID. ID 12 with LangID 0 and Translations {1, 3} gives three
        /// rows with ID 12 and LanguageID 0, 1 and 3.
        /// </summary>
        public bool SaveLanguageDependentInformation(LanguageDependentInformation info)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, info.ID));
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, info.Content));
            parameters.Add(new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, info.InformationTypeID));
            parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, info.DialDefined));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, info.LangID));
            // The main insert runs with the transaction flag true and counts as success only when
            // exactly one row was affected.
            bool isSucceeded = ExecuteDBNonQuery("INSERT INTO LanguageDependentInfo (ID, Content, LanguageDependentInfoTypeID, DialDefined, LanguageID ) VALUES ([ID:], [Content:], [InformationTypeID:], [DialDefined:], [LangID:])", parameters, true) == 1;
            // Translations are written only after the main row succeeded. Their insert results are
            // not checked, so the return value reports the main row alone.
            if (isSucceeded && info.SaveTranslations)
            {
                foreach (int key in info.Translations.Keys)
                {
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, info.ID));
                    parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, info.Translations[key]));
                    parameters.Add(new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, info.InformationTypeID));
                    parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, info.DialDefined));
                    parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, key));
                    ExecuteDBNonQuery("INSERT INTO LanguageDependentInfo (ID, Content, LanguageDependentInfoTypeID, DialDefined, LanguageID ) VALUES ([ID:], [Content:], [InformationTypeID:], [DialDefined:], [LangID:])", parameters, true);
                }
            }

            return isSucceeded;
        }

        /// <summary>
        /// Returns the ID of a row matching type, DialDefined, language and content, or -1 if none.
        /// </summary>
        public int CheckLanguageDependentInformationInDB(LanguageDependentInformation info, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, info.InformationTypeID));
            parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, info.DialDefined));
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, info.Content));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, info.LangID));
            DataTable result = ExecuteDBQuery(
                "SELECT ID, Content FROM LanguageDependentInfo WHERE LanguageDependentInfoTypeID=[InfoTypeID:] AND DialDefined=[DialDefined:] AND Content=[Content:] AND LanguageID=[LangID:]"
                , parameters
                , transaction);

            // The database match is checked again in C#. string.Equals is ordinal and
            // case-sensitive, so a row the database matched under its own comparison but which
            // differs in case from info.Content is skipped.
            DataRow row =
                result.Rows.OfType<DataRow>().FirstOrDefault(
                    dataRow => dataRow["Content"].ToString().Equals(info.Content));

            if (row == null)
            {
                return -1;
            }

            return Convert.ToInt32(row["ID"]);
        }

        /// <summary>
        /// Returns every Information row linked to the node, each wrapped with the SortNo of its
        /// InformationLink row.
        /// </summary>
        public List<NumberedObject> GetInformationListWithSortNo(int nodeID, bool transaction)
        {
            List<NumberedObject> infoItems = new List<NumberedObject>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            // There is no ORDER BY, so the list follows the database's row order and SortNo is
            // what carries the position.
            DataTable result = ExecuteDBQuery("SELECT Information.ID, Information.DialDefined, InformationLink.SortNo, Information.InformationTypeID, Information.Content, Information.NumericContent\r\n" +
                "            FROM Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID\r\n" +
                "            WHERE (((InformationLink.ParentID)=[NodeID:]))", parameters, transaction);
            int len = result.Rows.Count;
            for (int i = 0; i < len; i++)
            {
                int id = Convert.ToInt32(result.Rows[i]["ID"]);
                int dialDefined = Convert.ToInt32(result.Rows[i]["DialDefined"]);
                int sortNo = 0;
                // A link without a SortNo counts as position 0.
                if (result.Rows[i]["SortNo"] != DBNull.Value)
                {
                    sortNo = Convert.ToInt32(result.Rows[i]["SortNo"]);
                }
                int typeId = Convert.ToInt32(result.Rows[i]["InformationTypeID"]);
                string content = (string)result.Rows[i]["Content"];
                double numericContent = Convert.ToDouble(result.Rows[i]["NumericContent"]);

                NumberedObject numInfo;
                numInfo = new NumberedObject();
                numInfo.SortNo = sortNo;
                numInfo.Content = new Information(content) { ID = id, InformationTypeID = typeId, DialDefined = dialDefined, NumericContent = numericContent };

                infoItems.Add(numInfo);
            }

            return infoItems;
        }

        /// <summary>
        /// Same grouping as GetLanguageDependentInformationList, but each group is wrapped in a
        /// NumberedObject. The rows are first copied into LangDepInfoPlain and grouped in a second
        /// loop. A nodeID of 0 or less returns an empty list without querying.
        /// </summary>
        public List<NumberedObject> GetLanguageDependentInformationListWithSortNo(int nodeID, int langID, bool transaction)
        {
            if (nodeID <= 0)
            {
                return new List<NumberedObject>();
            }

            List<string> temp = new List<string>();
            List<NumberedObject> langDepInfos = new List<NumberedObject>();
            List<LangDepInfoPlain> plainInfos = new List<LangDepInfoPlain>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            // SortNo is read from LanguageDependentInfo itself here, not from the link table as in
            // GetInformationListWithSortNo.
            DataTable result =
                ExecuteDBQuery(
                    "SELECT LanguageDependentInfo.ID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.SortNo, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.Content, LanguageDependentInfoLink.TypeName\r\n" +
                    "                            FROM LanguageDependentInfoLink INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID\r\n" +
                    "                            WHERE LanguageDependentInfoLink.ParentID=[NodeID:]", parameters, transaction);

            // When the result has no TypeName column, linkType stays empty and all rows of one
            // record fall into a single group with a key like "1_42_".
            bool typeNameContained = result.Columns.IndexOf("TypeName") >= 0;

            for (int row = 0; row < result.Rows.Count; row++)
            {
                DataRow ldiRow = result.Rows[row];

                int id = Convert.ToInt32(ldiRow["ID"]);
                int dialDefined = Convert.ToInt32(ldiRow["DialDefined"]);
                int sortNo = 0;
                if(ldiRow["SortNo"] != DBNull.Value)
                {
                    sortNo = Convert.ToInt32(ldiRow["SortNo"]);
                }
                int typeId = Convert.ToInt32(ldiRow["LanguageDependentInfoTypeID"]);
                int lang = Convert.ToInt32(ldiRow["LanguageID"]);
                string content = ((string)ldiRow["Content"]).Trim();
                string linkType = string.Empty;
                // Any error while reading TypeName is swallowed and leaves linkType empty. A null
                // TypeName also ends up empty, because DBNull.ToString() returns an empty string.
                try
                {
                    if (typeNameContained)
                    {
                        linkType = result.Rows[row]["TypeName"].ToString();
                    }
                }
                catch
                {
                }

                var infoPlain = new LangDepInfoPlain();
                infoPlain.ID = id;
                infoPlain.DialDefined = dialDefined;
                infoPlain.SortNo = sortNo;
                infoPlain.TypeID = typeId;
                infoPlain.TypeName = linkType;
                infoPlain.LanguageId = lang;
                infoPlain.Content = content;

                plainInfos.Add(infoPlain);                
            }

            // The second loop groups rows already read; the DataTable is no longer used.
            int length = plainInfos.Count;
            for (int i = 0; i < length; i++)
            {
                int id = plainInfos[i].ID;
                int dialDefined = plainInfos[i].DialDefined;
                int sortNo = plainInfos[i].SortNo;
                int typeId = plainInfos[i].TypeID;
                int lang = plainInfos[i].LanguageId;
                string content = plainInfos[i].Content;
                string linkType = plainInfos[i].TypeName;

                // Keys such as "1_42_0" (DialDefined 1, ID 42, type name "0") keep records that
                // share an ID but differ in DialDefined or type name apart.
                string uniqueKey = $"{dialDefined}_{id}_{linkType}";
                if (!temp.Contains(uniqueKey))
                {
                    // The NumberedObject takes its SortNo from the first row seen for the key;
                    // later rows for the same key do not change it.
                    if (lang == langID)
                    {
                        NumberedObject numInfo;
                        numInfo = new NumberedObject();
                        numInfo.SortNo = sortNo;
                        numInfo.Content = new LanguageDependentInformation
                        {
                            ID = id,
                            Content = content,
                            InformationTypeID = typeId,
                            DialDefined = dialDefined,
                            LangID = lang,
                            TypeName = linkType
                        };

                        langDepInfos.Add(numInfo);
                        temp.Add(uniqueKey);
                    }
                    else
                    {
                        // LangID is the requested language even though this row is in another one,
                        // and Content stays unset until a row in the requested language arrives.
                        var langDepInfo = new LanguageDependentInformation
                        {
                            ID = id,
                            InformationTypeID = typeId,
                            DialDefined = dialDefined,
                            LangID = langID,
                            TypeName = linkType
                        };
                        langDepInfo.Translations.Add(lang, content);
                        NumberedObject numInfo;
                        numInfo = new NumberedObject();
                        numInfo.SortNo = sortNo;
                        numInfo.Content = langDepInfo;
                        langDepInfos.Add(numInfo);
                        temp.Add(uniqueKey);
                    }
                }
                else
                {
                    LanguageDependentInformation tempInfo = null;
                    // This lookup matches on ID, DialDefined and TypeName, the same fields as the
                    // key, so each type name keeps its own object.
                    foreach (NumberedObject infoItem in langDepInfos)
                    {
                        if (((LanguageDependentInformation)infoItem.Content).ID == id && ((LanguageDependentInformation)infoItem.Content).DialDefined == dialDefined && ((LanguageDependentInformation)infoItem.Content).TypeName == linkType)
                        {
                            tempInfo = (LanguageDependentInformation)infoItem.Content;
                            break;
                        }
                    }

                    // Every key in temp has an object in langDepInfos, so this throws only if the
                    // two ever get out of step.
                    if (tempInfo == null)
                    {
                        throw new NullReferenceException("LanguageDependentInformation is null");
                    }

                    // Same merge rule as the list method above: the requested language overwrites
                    // Content, and other languages keep the text of their first row.
                    if (lang == langID)
                    {
                        tempInfo.Content = content;
                    }
                    else if (!tempInfo.Translations.ContainsKey(lang))
                    {
                        tempInfo.Translations.Add(lang, content);
                    }
                }
            }            

            return langDepInfos;
        }
        
        /// <summary>
        /// Returns the node's Information rows without sort numbers. A nodeID of 0 or less returns
        /// an empty list without querying.
        /// </summary>
        public List<Information> GetInformationList(int nodeID, bool transaction)
        {
            List<Information> items = new List<Information>();

            if (nodeID <= 0)
            {
                return items;
            }

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            DataTable result = ExecuteDBQuery("SELECT Information.ID, Information.DialDefined, Information.SortNo, Information.InformationTypeID, Information.Content, Information.NumericContent\r\n" +
                "            FROM Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID\r\n" +
                "            WHERE (((InformationLink.ParentID)=[NodeID:]))", parameters, transaction);
            int len = result.Rows.Count;
            for (int i = 0; i < len; i++)
            {
                int id = Convert.ToInt32(result.Rows[i]["ID"]);
                int dialDefined = Convert.ToInt32(result.Rows[i]["DialDefined"]);
                int typeId = Convert.ToInt32(result.Rows[i]["InformationTypeID"]);
                // A direct string cast, so a null Content makes the cast throw instead of giving
                // an empty item.
                string content = (string)result.Rows[i]["Content"];
                double numericContent = Convert.ToDouble(result.Rows[i]["NumericContent"]);

                Information item;
                item = new Information(content);
                item.ID = id;
                item.InformationTypeID = typeId;
                item.DialDefined = dialDefined;
                item.NumericContent = numericContent;

                // Add to list
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Saves each Information of baseObj and links it to baseObj.ID, reusing an identical row
        /// when CheckInformationInDB finds one.
        /// </summary>
        public void SaveInformationList(BasicObject baseObj, bool transaction)
        {
            foreach (Information info in baseObj.Infos)
            {
                int infoId = CheckInformationInDB(info, transaction);
                if (infoId == -1)
                {
                    // A new row gets MAX+1 as its ID, and info.ID is changed to match. When an
                    // existing row is reused, info.ID stays as it was.
                    int nextInfoId = GetNextFreeId("Information", transaction);
                    info.ID = nextInfoId;
                    // The one-argument SaveInformation runs its insert with the transaction flag
                    // true, then the link is added with the defaults: sort number 0, type name
                    // "0", transaction true.
                    SaveInformation(info);
                    CreateLinkIfNotExists(baseObj.ID, StructureEnums.TableNames.Node, info.ID, StructureEnums.TableNames.Information);
                }
                else
                {
                    CreateLinkIfNotExists(baseObj.ID, StructureEnums.TableNames.Node, infoId, StructureEnums.TableNames.Information);
                }
            }
        }

        /// <summary>
        /// Returns the ID of the first row whose type, DialDefined, content and numeric content all
        /// match, or -1 if there is none.
        /// </summary>
        public int CheckInformationInDB(Information info, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, info.InformationTypeID));
            parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, info.DialDefined));
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, info.Content));
            parameters.Add(new OleDatabaseCommandParameter("NumericContent", OleDbType.Double, info.NumericContent));
            // StrComp with 0 as its third argument compares the text in binary form, so "Abc" and
            // "abc" are different. NumericContent has to be exactly equal as a double.
            DataTable result =
                ExecuteDBQuery(
                    "SELECT ID FROM Information WHERE InformationTypeID=[InfoTypeID:] AND DialDefined=[DialDefined:] AND StrComp(Content, [Content:], 0)= 0 AND NumericContent = [NumericContent:]"
                    , parameters
                    , transaction);

            if (result.Rows.Count > 0)
            {
                return Convert.ToInt32(result.Rows[0]["ID"]);
            }

            return -1;
        }

        /// <summary>
        /// The insert runs with the transaction flag true. It returns true only when exactly one
        /// row was affected, and the caller must already have set info.ID.
        /// </summary>
        public bool SaveInformation(Information info)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, info.ID));
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, info.Content));
            parameters.Add(new OleDatabaseCommandParameter("NumericContent", OleDbType.Double, info.NumericContent));
            parameters.Add(new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, info.InformationTypeID));
            parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, info.DialDefined));
            return ExecuteDBNonQuery("INSERT INTO Information (ID, Content, NumericContent, InformationTypeID, DialDefined) VALUES ([ID:], [Content:], [NumericContent:], [InformationTypeID:], [DialDefined:])", parameters, true) == 1;
        }

        /// <summary>
        /// Returns the node's children in NodeLink.SortNo order. The inner joins with NodeType and
        /// NodeSubType drop children whose type or subtype has no lookup row.
        /// </summary>
        public List<Node> GetSubNodes(int parentNodeId, bool transaction)
        {
            List<Node> subNodes = new List<Node>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID:", OleDbType.Integer, parentNodeId));
            var subNodesDatarows = ExecuteDBQuery(
                    "SELECT Node.ID AS ChildID, Node.NodeTypeID, Node.NodeSubTypeID " +
                    "FROM NodeLink INNER JOIN ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID) ON NodeLink.ChildID = Node.ID " +
                    "WHERE (((NodeLink.ParentID)=[NodeID:])) " +
                    "ORDER BY NodeLink.SortNo", parameters, transaction);
            foreach (DataRow currentNode in subNodesDatarows.Rows)
            {
                int nodeId = Convert.ToInt32(currentNode["ChildID"]);
                int type = Convert.ToInt32(currentNode["NodeTypeID"]);
                int subType = Convert.ToInt32(currentNode["NodeSubTypeID"]);
                // The cast does not check the value: a number the enum does not define gives an
                // enum value with no name instead of an error.
                StructureEnums.NodeTypes nodeType = (StructureEnums.NodeTypes)type;
                StructureEnums.NodeSubTypes nodeSubType = (StructureEnums.NodeSubTypes)subType;
                subNodes.Add(new Node(nodeId, nodeType, nodeSubType));
            }

            return subNodes;
        }

        /// <summary>
        /// Same as GetSubNodes above, limited to children of one node type.
        /// </summary>
        public List<Node> GetSubNodes(int parentNodeId, int nodeType, bool transaction)
        {
            List<Node> subNodes = new List<Node>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, parentNodeId));
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, nodeType));
            DataTable subNodeTable = ExecuteDBQuery(
                    "SELECT Node.ID AS ChildID, Node.NodeTypeID, Node.NodeSubTypeID " +
                    "FROM NodeLink INNER JOIN ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID) ON NodeLink.ChildID = Node.ID " +
                    "WHERE NodeLink.ParentID=[NodeID:] " +
                    "AND Node.NodeTypeID=[NodeTypeID:] " +
                    "ORDER BY NodeLink.SortNo", parameters, transaction);
            foreach (DataRow currentNode in subNodeTable.Rows)
            {
                int nodeId = Convert.ToInt32(currentNode["ChildID"]);
                int type = Convert.ToInt32(currentNode["NodeTypeID"]);
                int subType = Convert.ToInt32(currentNode["NodeSubTypeID"]);
                StructureEnums.NodeTypes nodeTypes = (StructureEnums.NodeTypes)type;
                StructureEnums.NodeSubTypes nodeSubType = (StructureEnums.NodeSubTypes)subType;
                subNodes.Add(new Node(nodeId, nodeTypes, nodeSubType));
            }

            return subNodes;
        }

        /// <summary>
        /// Limited to children matching both the node type and the subtype; no value acts as a
        /// wildcard here.
        /// </summary>
        public List<Node> GetSubNodes(int parentNodeId, int nodeType, int nodeSubType, bool transaction)
        {
            List<Node> subNodes = new List<Node>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, parentNodeId));
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, nodeType));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, nodeSubType));
            DataTable subNodeTable = ExecuteDBQuery(
                    "SELECT Node.ID AS ChildID, Node.NodeTypeID, Node.NodeSubTypeID " +
                    "FROM NodeLink INNER JOIN ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID) ON NodeLink.ChildID = Node.ID " +
                    "WHERE NodeLink.ParentID=[NodeID:] " +
                    "AND Node.NodeTypeID=[NodeTypeID:] " +
                    "AND Node.NodeSubTypeID=[NodeSubTypeID:] " +
                    "ORDER BY NodeLink.SortNo", parameters, transaction);
            foreach (DataRow currentNode in subNodeTable.Rows)
            {
                int nodeId = Convert.ToInt32(currentNode["ChildID"]);
                int type = Convert.ToInt32(currentNode["NodeTypeID"]);
                int subType = Convert.ToInt32(currentNode["NodeSubTypeID"]);
                StructureEnums.NodeTypes nodeTypes = (StructureEnums.NodeTypes)type;
                StructureEnums.NodeSubTypes nodeSubTypes = (StructureEnums.NodeSubTypes)subType;
                subNodes.Add(new Node(nodeId, nodeTypes, nodeSubTypes));
            }

            return subNodes;
        }

        /// <summary>
        /// Inserts a Node under the next free ID and returns that ID, or -1 when the insert does
        /// not affect exactly one row.
        /// </summary>
        public int CreateNewNode(int nodeTypeID, int nodeSubTypeID, string label, bool transaction)
        {
            // The maximum is read with the transaction flag true, whatever flag the caller passed
            // for the insert.
            int insertID = GetNextFreeId("Node", true);

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, insertID));
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, nodeTypeID));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, nodeSubTypeID));
            parameters.Add(new OleDatabaseCommandParameter("Label", OleDbType.VarWChar, label));
            if (ExecuteDBNonQuery("INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Label) VALUES ([NodeID:], [NodeTypeID:], [NodeSubTypeID:], [Label:])", parameters, transaction) != 1)
            {
                return -1;
            }

            return insertID;
        }

        /// <summary>
        /// Removes the parent's NodeLink rows to children of one type and subtype; the child Node
        /// rows stay. The joined "DELETE NodeLink.*" form is the default, and PostgreSQL gets the
        /// equivalent "DELETE ... USING" form, chosen by the static DataRepository.DBMSType.
        /// </summary>
        public void DeleteNodeLinkByChildNodeType(int parentNodeID, int childNodeType, int childNodeSubType, bool transaction)
        {
            string query = "DELETE NodeLink.*\r\n"+
            "            FROM (Node AS ParentNode INNER JOIN NodeLink ON ParentNode.ID = NodeLink.ParentID) INNER JOIN Node AS ChildNode ON NodeLink.ChildID = ChildNode.ID\r\n" +
            "            WHERE ChildNode.NodeTypeID=[NodeTypeID:] AND ChildNode.NodeSubTypeID=[NodeSubTypeID:] AND ParentNode.ID=[ParentNodeID:]";
            if(DataRepository.DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                query = "DELETE FROM NodeLink\r\n" +
                "                USING Node AS ParentNode, Node AS ChildNode\r\n" +
                "                WHERE ParentNode.ID = NodeLink.ParentID AND NodeLink.ChildID = ChildNode.ID AND\r\n" +
                "                ChildNode.NodeTypeID=[NodeTypeID:] AND ChildNode.NodeSubTypeID=[NodeSubTypeID:] AND ParentNode.ID=[ParentNodeID:]";
            }

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, childNodeType));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, childNodeSubType));
            parameters.Add(new OleDatabaseCommandParameter("ParentNodeID", OleDbType.Integer, parentNodeID));
            ExecuteDBNonQuery(query, parameters, transaction);
        }
        /// <summary>
        /// Same as the overload above, matching the child's node type only, so children of every
        /// subtype lose their link.
        /// </summary>
        public void DeleteNodeLinkByChildNodeType(int parentNodeID, int childNodeType, bool transaction) {
            string query = "DELETE NodeLink.*\r\n" +
            "            FROM (Node AS ParentNode INNER JOIN NodeLink ON ParentNode.ID = NodeLink.ParentID) INNER JOIN Node AS ChildNode ON NodeLink.ChildID = ChildNode.ID\r\n" +
            "            WHERE ChildNode.NodeTypeID=[NodeTypeID:] AND ParentNode.ID=[ParentNodeID:]";
            if(DataRepository.DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                query = "DELETE FROM NodeLink\r\n" +
                "                USING Node AS ParentNode, Node AS ChildNode\r\n" +
                "                WHERE ParentNode.ID = NodeLink.ParentID AND NodeLink.ChildID = ChildNode.ID AND\r\n" +
                "                ChildNode.NodeTypeID=[NodeTypeID:] AND ParentNode.ID=[ParentNodeID:]";
            }

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, childNodeType));
            parameters.Add(new OleDatabaseCommandParameter("ParentNodeID", OleDbType.Integer, parentNodeID));
            ExecuteDBNonQuery(query, parameters, transaction);
        }

        /// <summary>
        /// Removes every Link row of the parent that points into one child table. InformationLink,
        /// LanguageDependentInfoLink and NodeLink are not touched.
        /// </summary>
        public void DeleteLinkByChildType(int parentID, int childTableNameID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, parentID));
            parameters.Add(new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, childTableNameID));
            ExecuteDBNonQuery("DELETE FROM Link WHERE ParentID=[NodeID:] AND ChildTableNameID=[ChildTableNameID:]", parameters, transaction);
        }

        /// <summary>
        /// Same insert as SaveInformation(Information), but with the caller's transaction flag.
        /// CorrectUpdatedGuidsForNodes relies on the true-or-false result.
        /// </summary>
        public bool SaveInformation(Information info, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, info.ID));
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, info.Content));
            parameters.Add(new OleDatabaseCommandParameter("NumericContent", OleDbType.Double, info.NumericContent));
            parameters.Add(new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, info.InformationTypeID));
            parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, info.DialDefined));
            return ExecuteDBNonQuery("INSERT INTO Information (ID, Content, NumericContent, InformationTypeID, DialDefined) VALUES ([ID:], [Content:], [NumericContent:], [InformationTypeID:], [DialDefined:])", parameters, transaction) == 1;
        }

        /// <summary>
        /// Crosses every parent with every child and deletes only the pairs CheckLinkInDb finds.
        /// For LanguageDependentInformation children the check finds only links with type name "0",
        /// while DeleteLink removes the pair under every type name.
        /// </summary>
        public void DeleteLinks(List<int> parentIDs, List<int> childIDs, StructureEnums.TableNames childTableNameID, bool transaction)
        {
            foreach (int parentID in parentIDs)
            {
                foreach (int childID in childIDs)
                {
                    if (CheckLinkInDb(parentID, StructureEnums.TableNames.Node, childID, childTableNameID, transaction))
                    {
                        DeleteLink(parentID, childID, childTableNameID, transaction);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the link for one pair from the table chosen by the child type, and does not
        /// throw when nothing was deleted. The five-argument overload below throws in that case.
        /// </summary>
        public void DeleteLink(int parentID, int childID, StructureEnums.TableNames childTableNameID, bool transaction)
        {
            string query;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters;
            switch (childTableNameID)
            {
                case StructureEnums.TableNames.Information:
                    query = "DELETE FROM InformationLink WHERE ParentID=[ID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
                case StructureEnums.TableNames.LanguageDependentInformation:
                    query = "DELETE FROM LanguageDependentInfoLink WHERE ParentID=[ID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
                case StructureEnums.TableNames.Node:
                    query = "DELETE FROM NodeLink WHERE ParentID=[ID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
                default:
                    // In the shared Link table the child table id is part of the match, so a row
                    // with the same ids that points into another table stays.
                    query = "DELETE FROM Link WHERE ParentID=[ID:] AND ChildTableNameID=[ChildTableNameID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, (int)childTableNameID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
            }
            ExecuteDBNonQuery(query, parameters, transaction);
        }

        /// <summary>
        /// Deletes the Node rows of every child linked under parentID, even children that are also
        /// linked under other parents. The NodeLink rows stay and need DeleteSubNodeLinks.
        /// </summary>
        public void DeleteSubNodes(int parentID, bool transaction) {
            string query;
            // The AccessFile and AccessServer types use the joined "DELETE DISTINCTROW" form;
            // every other database type uses "DELETE ... USING".
            if (DataRepository.DBMSType == StructureEnums.DatabaseTypes.AccessFile ||
                DataRepository.DBMSType == StructureEnums.DatabaseTypes.AccessServer)
            {
                query = "DELETE DISTINCTROW Node.* FROM NodeLink INNER JOIN Node ON NodeLink.ChildID = Node.ID WHERE NodeLink.ParentID=[ParentID:]";
            }
            else
            {
                query =
                    "DELETE FROM Node" +
                    " USING NodeLink" +
                    " WHERE Node.ID = NodeLink.ChildID AND NodeLink.ParentID=[ParentID:]";
            }
            
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentID));
            ExecuteDBNonQuery(query, parameters, transaction);
        }

        /// <summary>
        /// Like the four-argument DeleteLink, but accepts only Node parents and throws a plain
        /// Exception unless exactly one row was deleted.
        /// </summary>
        public void DeleteLink(int parentID, StructureEnums.TableNames parentTable, int childID, StructureEnums.TableNames childTable, bool transaction)
        {
            bool isParentTableNode = parentTable == StructureEnums.TableNames.Node;
            if (!isParentTableNode)
            {
                throw new Exception("Invalid parent table.");
            }

            string query;
            int childTableId = (int)childTable;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters;
            switch (childTable)
            {
                case StructureEnums.TableNames.Information:
                    query = "DELETE FROM InformationLink WHERE ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
                case StructureEnums.TableNames.LanguageDependentInformation:
                    query = "DELETE FROM LanguageDependentInfoLink WHERE ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
                case StructureEnums.TableNames.Node:
                    query = "DELETE FROM NodeLink WHERE ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
                default:
                    query = "DELETE FROM Link WHERE ChildTableNameID=[ChildTableNameID:] AND ParentID=[ParentID:] AND ChildID=[ChildID:]";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                {
                                    new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, childTableId),
                                    new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentID),
                                    new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, childID)
                                };
                    break;
            }

            if (ExecuteDBNonQuery(query, parameters, transaction) != 1)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the nodes that link to this language dependent record. DISTINCT is needed
        /// because the record has one row per language: three language rows and one link would
        /// otherwise return the same node three times.
        /// </summary>
        public DataTable GetLangDepInfoTopNodes(int langDepInfoID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LangDepInfoID", OleDbType.Integer, langDepInfoID));
            return ExecuteDBQuery("SELECT DISTINCT Node.ID, Node.NodeTypeID, Node.NodeSubTypeID\r\n" +
            "            FROM LanguageDependentInfo INNER JOIN (LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID\r\n" +
            "            WHERE LanguageDependentInfo.ID=[LangDepInfoID:]", parameters, transaction);
        }

        /// <summary>
        /// Same query, limited to links whose SortNo equals sortNo.
        /// </summary>
        public DataTable GetLangDepInfoTopNodes(int langDepInfoID, int sortNo, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LangDepInfoID", OleDbType.Integer, langDepInfoID));
            parameters.Add(new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo));
            return ExecuteDBQuery("SELECT DISTINCT Node.ID, Node.NodeTypeID, Node.NodeSubTypeID\r\n" +
            "            FROM LanguageDependentInfo INNER JOIN (LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID\r\n" +
            "            WHERE LanguageDependentInfo.ID=[LangDepInfoID:] AND LanguageDependentInfoLink.SortNo=[SortNo:]"
            , parameters, transaction);
        }

        /// <summary>
        /// creates a new logging entry in the logging table
        /// </summary>
        /// <param name="logEvent"></param>
        /// <param name="toolVersion"></param>
        /// <param name="manufacturer"></param>
        /// <param name="description"></param>
        /// <param name="transaction"></param>
        public void AddLoggingInformation(StructureEnums.LoggingEvent logEvent, string toolVersion, string manufacturer, string description, bool transaction)
        {
            // The timestamp is taken in UTC when the entry is written. The insert must report
            // exactly one row, otherwise an exception is thrown.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("TimeStamp", OleDbType.Date, DateTime.UtcNow),
                    new OleDatabaseCommandParameter("Action", OleDbType.Integer, (int) logEvent),
                    new OleDatabaseCommandParameter("ToolVersion", OleDbType.VarWChar, toolVersion),
                    new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, manufacturer),
                    new OleDatabaseCommandParameter("Description", OleDbType.VarWChar, description)
                };
            if (ExecuteDBNonQuery("INSERT INTO _Logging ([TimeStamp], [Action], [ToolVersion], [Manufacturer], [Description]) VALUES ([TimeStamp:], [Action:], [ToolVersion:], [Manufacturer:], [Description:])", parameters, transaction) != 1)
            {
                throw new Exception("Adding log entry failed");
            }
        }

        /// <summary>
        /// Collects the language dependent records of the node and of every node below it. Each
        /// item carries the node type and subtype of the node that links it. Each child is reached
        /// by a recursive call with no set of visited nodes, so the NodeLink tree below nodeID must
        /// have no cycles.
        /// </summary>
        public List<LanguageDependentInformationInstance> GetAllLDI(int nodeID, bool transaction)
        {
            var results = new List<LanguageDependentInformationInstance>();

            // Language 0 is the requested language, so Content holds the language 0 text and the
            // rest go to Translations.
            var ldiLinks = GetLanguageDependentInformationList(nodeID, 0, transaction);
            var nodeType = GetNodeTypeId(nodeID, transaction);
            var nodeSubType = GetNodeSubTypeId(nodeID, transaction);

            foreach (var link in ldiLinks)
            {
                var newItem = new LanguageDependentInformationInstance();
                newItem.FillFromObject(link);
                newItem.NodeType = nodeType;
                newItem.NodeSubType = nodeSubType;
                results.Add(newItem);
            }

            var subNodes = GetSubNodes(nodeID, transaction);
            foreach (var subNode in subNodes)
            {
                results.AddRange(GetAllLDI(subNode.Id, transaction));
            }

            // remove duplicates
            var ldiIds = new List<int>();
            // Walks backwards and keeps the last item for each ID. For [A(7), B(9), C(7)], C keeps
            // 7, B keeps 9 and A is removed, giving [B, C]. Only the ID is compared, so items that
            // share an ID but differ in type name collapse into one.
            for (int i = results.Count - 1; i >= 0; i--)
            {
                if (ldiIds.Contains(results[i].ID))
                {
                    results.RemoveAt(i);
                    continue;
                }
                ldiIds.Add(results[i].ID);
            }

            return results;
        }

        /// <summary>
        /// Loads every language dependent record except four excluded types, one object per ID. The
        /// language 0 row gives Content, the other rows give Translations, and LangID is always 0.
        /// </summary>
        public List<LanguageDependentInformation> GetAllLDI(bool transaction)
        {
            var results = new Dictionary<int, LanguageDependentInformation>();

            // The enum values are turned into text with the invariant culture and joined into
            // "a,b,c,d" for the NOT IN list. They are ints, so the SQL gets only digits and
            // commas.
            var typeExclusionIds = new List<string>()
            {
                ((int)StructureEnums.LanguageDependentInfoTypes.OtherPart).ToString(CultureInfo.InvariantCulture),
                ((int)StructureEnums.LanguageDependentInfoTypes.ISeries).ToString(CultureInfo.InvariantCulture),
                ((int)StructureEnums.LanguageDependentInfoTypes.LuminarySymbol).ToString(CultureInfo.InvariantCulture),
                ((int)StructureEnums.LanguageDependentInfoTypes.AdditionalInformationViewSymbol).ToString(CultureInfo.InvariantCulture)
            };

            var ldiQuery = "SELECT * FROM LanguageDependentInfo WHERE " +
                           $" LanguageDependentInfoTypeID NOT in ({typeExclusionIds.Aggregate((cur, nxt) => cur + "," + nxt)})";
            var ldiDataRows = ExecuteDBQuery(ldiQuery, null, transaction);
            foreach (var referenceObject in ldiDataRows.Rows.Cast<DataRow>())
            {
                // These are unboxing casts, so the columns must come back as 32-bit integers; any
                // other numeric type throws InvalidCastException.
                var id = (int)referenceObject["ID"];
                var langId = (int)referenceObject["LanguageID"];
                var dialDefined = (int)referenceObject["DialDefined"];
                var typeId = (int)referenceObject["LanguageDependentInfoTypeID"];
                var content = (string)referenceObject["Content"];
                // TypeName is read from the LanguageDependentInfo row itself, since the query has
                // no link table; a null column gives a null TypeName.
                var typeName = referenceObject["TypeName"] is DBNull ? null : (string)referenceObject["TypeName"];

                // The first row for an ID sets DialDefined, type and TypeName; later rows only add
                // text.
                if (!results.ContainsKey(id))
                {
                    results[id] = new LanguageDependentInformation
                    {
                        DialDefined = dialDefined,
                        ID = id,
                        InformationTypeID = typeId,
                        LangID = 0,
                        TypeName = typeName
                    };
                }

                if (langId == 0)
                {
                    results[id].Content = content;
                }
                else
                {
                    // The indexer overwrites, so if two rows share an ID and language, the later
                    // one wins without an error.
                    results[id].Translations[langId] = content;
                }
            }

            return results.Values.ToList();
        }

        /// <summary>
        /// Finds Information rows of type 25 with DialDefined 1 that more than one node links, then
        /// gives each linking node its own new GUID row. Returns the number of node links changed,
        /// or -1 when any step throws. Changes made before the exception are not undone here.
        /// </summary>
        public int CheckAndCorrectUpdateGUIDs(bool transaction)
        {
            try
            {
                int totalInstances = 0;

                // check for updateguids with multiple links
                string queryString = "SELECT Information.ID, Count(InformationLink.ParentID) AS ItemCount\r\n" +
                                     "                FROM Information LEFT JOIN InformationLink ON Information.ID = InformationLink.ChildID\r\n" +
                                     "                GROUP BY Information.ID, Information.DialDefined, Information.InformationTypeID\r\n" +
                                     "                HAVING (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoTypeID:]));";

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, 25));

                DataTable result = ExecuteDBQuery(queryString, parameters, transaction);

                List<int> repeatedIds = new List<int>();

                foreach (DataRow rowInfoData in result.Rows)
                {
                    int id = Convert.ToInt32(rowInfoData["ID"]);
                    int itemCount = Convert.ToInt32(rowInfoData["ItemCount"]);
                    // Only rows with more than one link are changed.
                    if (itemCount > 1)
                    {
                        repeatedIds.Add(id);
                    }
                }

                //continue checking nodes that that have the same guid linked to them
                foreach (int updateGuidId in repeatedIds)
                {
                    // Joining Node means only links whose parent is an existing node are returned
                    // and changed.
                    queryString = "SELECT Node.ID\r\n" +
                                  "                    FROM Information INNER JOIN (Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) ON Information.ID = InformationLink.ChildID\r\n" +
                                  "                    WHERE (((Information.ID)=[ID:]));";
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, updateGuidId));

                    DataTable result2 = ExecuteDBQuery(queryString, parameters, transaction);

                    List<int> nodeIds = new List<int>();
                    foreach (DataRow rowInfoData in result2.Rows)
                    {
                        int id = Convert.ToInt32(rowInfoData["ID"]);
                        nodeIds.Add(id);
                    }

                    // Every linking node is counted and gets a new GUID, the first one included. A
                    // row 40 linked from nodes 5 and 6 adds 2 to the total and ends with no links,
                    // so CheckInformationOrphans will report it.
                    totalInstances += nodeIds.Count;

                    CorrectUpdatedGuidsForNodes(nodeIds, updateGuidId, transaction);
                }

                return totalInstances;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// For each node, creates a new GUID Information row and moves that node's link from
        /// oldGuidId to it. A null list does nothing.
        /// </summary>
        private void CorrectUpdatedGuidsForNodes(IEnumerable<int> nodeIds, int oldGuidId, bool useTransaction)
        {
            if (nodeIds == null)
            {
                return;
            }

            foreach (var nodeId in nodeIds)
            {
                // Creating and saving happen one after the other for each node. CreateUpdateGuid
                // reads MAX+1, so the save must come before the next call: with MAX 100 the first
                // node gets 101 and the second 102.
                Information newGuid = CreateUpdateGuid(useTransaction);

                // The exception reaches CheckAndCorrectUpdateGUIDs, which returns -1.
                if (!SaveInformation(newGuid, useTransaction))
                {
                    throw new Exception("Failed to save new UpdateGUID.");
                }

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

                OleDatabaseCommandParameter newChildIdParameter = new OleDatabaseCommandParameter("NewChildID", OleDbType.Integer, newGuid.ID);
                OleDatabaseCommandParameter parentIdParameter = new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, nodeId);
                OleDatabaseCommandParameter childIdParameter = new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, oldGuidId);
                parameters.Add(newChildIdParameter);
                parameters.Add(parentIdParameter);
                parameters.Add(childIdParameter);

                // Only the link between this node and the old row is changed; other nodes keep
                // theirs until their turn in the loop.
                ExecuteDBNonQuery("UPDATE InformationLink SET ChildID=[NewChildID:] WHERE ParentID=[ParentID:] AND ChildID=[ChildID:]", parameters, useTransaction);
            }
        }

        /// <summary>
        /// Builds the GUID Information in memory without saving it. Its ID is MAX+1 at call time,
        /// so it must be saved before another id is taken from Information. The content is a new
        /// random Guid in the default 36-character "D" text format.
        /// </summary>
        public Information CreateUpdateGuid(bool useTransaction)
        {
            var updateGuidId = GetNextFreeId("Information", useTransaction);
            var updateGuid = new Information
            {
                ID = updateGuidId,
                DialDefined = 1,
                InformationTypeID = (int)StructureEnums.InfoTypes.GUID,
                Content = Guid.NewGuid().ToString()
            };

            return updateGuid;
        }

        /// <summary>
        /// Check if the given nodeId is in the node table and whether its node type and node sub type match the expected values
        /// Also checks the deleted status to verify if operation allows to modify values
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="nodeType"></param>
        /// <param name="nodeSubType"></param>
        /// <param name="checkDeleted"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public DBA.NodeResult AssertNodeInDB(int nodeID, int nodeType, int nodeSubType, bool checkDeleted, bool transaction)
        {
            // The node is looked up by ID only, so type and subtype are checked in C# and each
            // mismatch becomes its own flag.
            string query = "SELECT ID, NodeTypeID, NodeSubTypeID FROM Node WHERE ID=[NodeID:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));

            DataTable result = ExecuteDBQuery(query, parameters, transaction);
            // Exactly one row is checked further, more than one gives NodeIDNotUnique, and none
            // gives NodeNotFound.
            if (result.Rows.Count == 1)
            {
                // Starts with no flags and adds one with |= for each problem, so a type mismatch
                // and a null subtype together return NodeTypeMismatch | NodeSubTypeNull.
                DBA.NodeResult r = 0;


                // -2 stays when NodeTypeID is null, so the article check below, which tests for 0,
                // never runs because of a null type.
                int dbNodeTypeID = -2;
                if (result.Rows[0]["NodeTypeID"] != DBNull.Value)
                {
                    dbNodeTypeID = Convert.ToInt32(result.Rows[0]["NodeTypeID"]);

                    // Passing -1 for nodeType accepts any stored type; nodeSubType works the same
                    // way below.
                    if (nodeType != -1)
                    {
                        if (dbNodeTypeID != nodeType)
                        {
                            r |= DBA.NodeResult.NodeTypeMismatch;
                        }
                    }
                    //else all types accepted
                }
                else
                {
                    r |= DBA.NodeResult.NodeTypeNull;
                }


                if (result.Rows[0]["NodeSubTypeID"] != DBNull.Value)
                {
                    int dbNodeSubTypeID = Convert.ToInt32(result.Rows[0]["NodeSubTypeID"]);

                    if (nodeSubType != -1)
                    {
                        if (dbNodeSubTypeID != nodeSubType)
                        {
                            r |= DBA.NodeResult.NodeSubTypeMismatch;
                        }
                    }
                    //else all types accepted
                }
                else
                {
                    r |= DBA.NodeResult.NodeSubTypeNull;
                }

                if (checkDeleted)
                {
                    // The _ArticleStatus lookup runs only when the requested or the stored node
                    // type is 0. A missing row and a null status each get their own flag.
                    if (nodeType == 0 || dbNodeTypeID == 0)
                    {
                        query = "SELECT ArticleID, ArticleStatusID FROM _ArticleStatus WHERE ArticleID=[ArticleNodeID:]";
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        parameters.Add(new OleDatabaseCommandParameter("ArticleNodeID", OleDbType.Integer, nodeID));

                        DataTable resultArticleStatus = ExecuteDBQuery(query, parameters, transaction);

                        if (resultArticleStatus.Rows.Count == 0)
                        {
                            r |= DBA.NodeResult.ArticleStatusMissing;
                        }
                        else
                        {
                            if (resultArticleStatus.Rows[0]["ArticleStatusID"] != DBNull.Value)
                            {
                                int dbArticleStatusID = Convert.ToInt32(resultArticleStatus.Rows[0]["ArticleStatusID"]);

                                // Tests the bit worth 16: a status of 17 (16 + 1) sets
                                // NodeMarkedDeleted, while 15 does not.
                                if ((dbArticleStatusID & 16) == 16)
                                {
                                    r |= DBA.NodeResult.NodeMarkedDeleted;
                                }
                            }
                            else
                            {
                                r |= DBA.NodeResult.ArticleStatusNull;
                            }
                        }
                    }


                    // Runs for every node type when checkDeleted is set. Setting NodeMarkedDeleted
                    // again after the test above changes nothing, because OR with a flag already
                    // set keeps it.
                    if (IsNodeMarkedDeleted(nodeID, transaction))
                    {
                        r |= DBA.NodeResult.NodeMarkedDeleted;
                    }
                }


                // With no flags set the result becomes Success; otherwise the combined flags are
                // returned as they are.
                if (r == 0)
                {
                    r = DBA.NodeResult.Success;
                }

                return r;
            }
            else if (result.Rows.Count > 1)
            {
                return DBA.NodeResult.NodeIDNotUnique;
            }
            else
            {
                return DBA.NodeResult.NodeNotFound;
            }
        }

        /// <summary>
        /// Removes unlinked information and language dependent information
        /// </summary>
        public void CleanUpUnusedInfos(bool transaction)
        {
            // Works through four checks in order: Information, language dependent records, LampMF
            // and GeometryHeightLightEmittingObject. The last two are deleted by repositories
            // fetched from Locator. The null test skips a step when its check produced no list.
            // The deletes do not cascade to rows these records link to.
            List<int> informationIDs = (List<int>)CheckInformationOrphans(transaction).AdditionalInfo;
            if (informationIDs != null)
            {
                DeleteInformation(informationIDs, transaction);
            }

            List<int> langDepInfoIDs = (List<int>)CheckLangDepInfoOrphans(transaction).AdditionalInfo;
            if (langDepInfoIDs != null)
            {
                DeleteLangDepInformation(langDepInfoIDs, transaction);
            }

            List<int> lampMFIDs = (List<int>)CheckLampMFOrphans(transaction).AdditionalInfo;
            if (lampMFIDs != null)
            {
                LampRepository lampRepo = Locator.Resolve<LampRepository>();
                lampRepo.DeleteLampMF(lampMFIDs, transaction);
            }

            List<int> geometryHeightLeoIDs = (List<int>)CheckGeoHeightLEOOrphans(transaction).AdditionalInfo;
            if(geometryHeightLeoIDs != null)
            {
                GeometryRepository geoRepo = Locator.Resolve<GeometryRepository>();
                geoRepo.DeleteGeometryHeightLEO(geometryHeightLeoIDs, transaction);
            }
        }


        /// <summary>
        /// Update the different enums in the database
        /// </summary>
        /// <returns></returns>
        public bool ImportEnums() {
            // Rewrites five lookup tables, each in its own transaction. &= does not short-circuit,
            // so a failure still lets the other imports run, and the result is false if any of
            // them failed.
            bool bSuccess = true;
            bSuccess &= ImportTableNames();//Table name
            // Enum.GetValues returns one entry per name, so two names with the same number would
            // appear twice. Distinct compares the boxed values and keeps one entry, so the same ID
            // is not inserted twice into a table that was just emptied.
            bSuccess &= ImportEnum(Enum.GetValues(typeof(StructureEnums.NodeTypes)).Cast<object>().Distinct().ToArray(), "NodeType");//Node type
            bSuccess &= ImportEnum(Enum.GetValues(typeof(StructureEnums.NodeSubTypes)).Cast<object>().Distinct().ToArray(), "NodeSubType");//Node sub type
            // The third argument fills DialDefined with 1 for every inserted row.
            bSuccess &= ImportEnum(Enum.GetValues(typeof(StructureEnums.LanguageDependentInfoTypes)).Cast<object>().Distinct().ToArray(), "LanguageDependentInfoType", true);//Language dependent information types
            bSuccess &= ImportEnum(Enum.GetValues(typeof(StructureEnums.InfoTypes)).Cast<object>().Distinct().ToArray(), "InformationType", true);

            return bSuccess;
        }

        /// <summary>
        /// Empties TableName and inserts one row per TableNames value, with the name as Content and
        /// an empty PrimaryKeyName. It commits when every statement succeeded and rolls back on any
        /// exception.
        /// </summary>
        private bool ImportTableNames()
        {
            bool bSuccess = true;
            try
            {
                BeginTransaction();
                ExecuteDBNonQuery("DELETE FROM TableName", null, true);
                foreach (StructureEnums.TableNames tableName in Enum.GetValues(typeof(StructureEnums.TableNames)).Cast<StructureEnums.TableNames>().Distinct())
                {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameters.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, (int)tableName));
                    parameters.Add(new OleDatabaseCommandParameter("[Content:]", OleDbType.VarWChar, tableName.ToString()));
                    parameters.Add(new OleDatabaseCommandParameter("[PrimaryKeyName:]", OleDbType.VarWChar, string.Empty));
                    // Uses the transaction flag true so each insert joins the transaction opened
                    // above, and one failed insert rolls back the delete as well.
                    ExecuteDBNonQuery("INSERT INTO TableName ([ID], [Content], [PrimaryKeyName]) VALUES ([ID:], [Content:], [PrimaryKeyName:])", parameters, true);
                }
            }
            catch
            {
                bSuccess = false;
            }

            if (bSuccess)
            {
                EndTransaction();
            }
            else
            {
                RollBackTransaction();
            }

            return bSuccess;
        }

        /// <summary>
        /// Empties the table and refills it with the ID and name of each enum value, committing
        /// only if every statement succeeds. tableName is placed in brackets into the SQL text.
        /// </summary>
        private bool ImportEnum(Array enumValues, string tableName) {
            string query1 = string.Format("DELETE FROM [{0}]", tableName);
            string query2 = string.Format("INSERT INTO [{0}] (ID, [Label]) VALUES ([ID:], [Label:])", tableName);

            bool bSuccess = true;

            BeginTransaction();
            try
            {

                ExecuteDBNonQuery(query1, null, true);
                foreach (object val in enumValues)
                {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    // Unboxing a boxed enum straight to int works only when the enum's underlying
                    // type is int.
                    parameters.Add(new OleDatabaseCommandParameter("ID:", OleDbType.Integer, (int)val));
                    parameters.Add(new OleDatabaseCommandParameter("Label:", OleDbType.VarWChar, val.ToString()));
                    ExecuteDBNonQuery(query2, parameters, true);
                }
            }
            catch
            {
                bSuccess = false;
            }

            if (bSuccess)
            {
                EndTransaction();
            }
            else
            {
                RollBackTransaction();
            }

            return bSuccess;
        }

        /// <summary>
        /// Same as the two-argument ImportEnum, plus a DialDefined column filled with 1 or 0 from
        /// the flag for every row.
        /// </summary>
        private bool ImportEnum(Array enumValues, string tableName, bool dialDefined) {
            string query1 = String.Format("DELETE FROM [{0}]", tableName);
            string query2 = String.Format("INSERT INTO [{0}] (ID, [Label], [DialDefined]) VALUES ([ID:], [Label:], [DialDefined:])", tableName);

            bool bSuccess = true;

            BeginTransaction();
            try
            {
                ExecuteDBNonQuery(query1, null, true);
                foreach (object val in enumValues)
                {
                  OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                            new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                  parameters.Add(new OleDatabaseCommandParameter("ID:", OleDbType.Integer, (int)val));
                  parameters.Add(new OleDatabaseCommandParameter("Label:", OleDbType.VarWChar, val.ToString()));
                  parameters.Add(new OleDatabaseCommandParameter("DialDefined:", OleDbType.Integer, (dialDefined ? 1 : 0)));
                  ExecuteDBNonQuery(query2, parameters, true);
                }
            }
            catch
            {
                bSuccess = false;
            }

            if (bSuccess)
            {
                EndTransaction();
            }
            else
            {
                RollBackTransaction();
            } 

            return bSuccess;
        }

        /// <summary>
        /// Finds any language dependent information that is not linked to other nodes
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public CheckInfo CheckLangDepInfoOrphans(bool transaction)
        {
            // Lists the ids of language dependent records with no LanguageDependentInfoLink row.
            // Result is true when there are none; when the connection is not open, Result is false
            // and no list is set.
            CheckInfo checkInfo = new CheckInfo();

            //if the connection was successful
            if (_dbi.State == ConnectionState.Open)
            {
                //this query will retrieve any language dependent information that is not linked to any node or other information
                string unlinkedQuery = "SELECT DISTINCT LanguageDependentInfo.ID\r\n" +
                    "                FROM LanguageDependentInfo LEFT JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID\r\n" +
                    "                WHERE (((LanguageDependentInfoLink.ChildID) Is Null));";
                // DISTINCT is needed because an unlinked record returns one row for each of its
                // language rows.
                DataTable dtLangDepInfoInfo = ExecuteDBQuery(unlinkedQuery, null, transaction);
                //lets count the rows in the table, then store the result.
                int count = dtLangDepInfoInfo.Rows.Count;

                List<int> orphanLDIList = new List<int>();

                //count unlinked langDepInfo information
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int id = Convert.ToInt32(dtLangDepInfoInfo.Rows[i]["ID"]);
                        orphanLDIList.Add(id);
                    }
                }
                //if there are no unlinked information, the operation is a success
                if (count == 0)
                {
                    checkInfo.Result = true;
                    checkInfo.AdditionalInfo = orphanLDIList;
                }
                else
                {
                    checkInfo.Message = "Some language dependent information are unlinked!";
                    checkInfo.Result = false;
                    checkInfo.AdditionalInfo = orphanLDIList;
                }
            }
            else
            {
                checkInfo.Result = false;
            }

            return checkInfo;
        }

        /// <summary>
        /// Finds any information that is not linked to other nodes
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public CheckInfo CheckInformationOrphans(bool transaction)
        {
            // Lists the ids of Information rows that no InformationLink row points to, in the same
            // result shape as CheckLangDepInfoOrphans.
            CheckInfo checkInfo = new CheckInfo();

            //if the connection was successful
            if (_dbi.State == ConnectionState.Open)
            {
                //this query will retrieve any information that is not linked to any node
                string unlinkedQuery = "SELECT Information.ID AS ID\r\n" +
                    "                FROM Information LEFT JOIN InformationLink ON Information.ID = InformationLink.ChildID\r\n" +
                    "                WHERE (((InformationLink.ChildID) Is Null));";
                DataTable dtInfo = ExecuteDBQuery(unlinkedQuery, null, transaction);
                //lets count the rows in the table, then store the result.
                int count = dtInfo.Rows.Count;

                List<int> orphanInfoList = new List<int>();

                //count unlinked information
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int id = Convert.ToInt32(dtInfo.Rows[i]["ID"]);
                        orphanInfoList.Add(id);
                    }
                }
                //if there are no unlinked information, the operation is a success
                if (count == 0)
                {
                    checkInfo.Result = true;
                    checkInfo.AdditionalInfo = orphanInfoList;
                }
                else
                {
                    checkInfo.Message = "Not all information are linked.!";
                    checkInfo.Result = false;
                    checkInfo.AdditionalInfo = orphanInfoList;
                }
            }
            else
            {
                checkInfo.Result = false;
            }

            return checkInfo;
        }

        /// <summary>
        /// Collects every LampMF id that the Link table lists for the LampMF table id, then returns
        /// the LampMF rows not in that set.
        /// </summary>
        public CheckInfo CheckLampMFOrphans(bool transaction)
        {
            CheckInfo checkInfo = new CheckInfo();

            //if the connection was successful
            if (_dbi.State == ConnectionState.Open)
            {
                string query = "SELECT ChildID FROM Link WHERE Link.ChildTableNameID = [ChildTable:];";

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("ChildTable", OleDbType.Integer, (int)StructureEnums.TableNames.LampMunkFeldt));
                DataTable result = ExecuteDBQuery(query, parameters, transaction);
                int count = result.Rows.Count;
                // Linked ids 3, 5 and 9 give "(3,5,9" with a trailing comma; the Remove below
                // drops the comma before ")" is added.
                StringBuilder childIdStr = new StringBuilder("(");
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int childId = Convert.ToInt32(result.Rows[i]["ChildID"]);
                        childIdStr.Append(childId + ",");
                    }
                    childIdStr.Remove(childIdStr.Length - 1, 1);
                    childIdStr.Append(")");
                }
                else
                {
                    // With no links the list becomes "(-1)", since "NOT IN ()" is not valid SQL.
                    // Every LampMF row then counts as an orphan, unless one has the ID -1.
                    childIdStr.Append("-1)");
                }

                query = "SELECT ID FROM LampMF WHERE LampMF.ID NOT IN " + childIdStr;
                result = ExecuteDBQuery(query, null, transaction);
                count = result.Rows.Count;

                List<int> orphanLampMFList = new List<int>();

                //count unlinked lampMF
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int id = Convert.ToInt32(result.Rows[i]["ID"]);
                        orphanLampMFList.Add(id);
                    }
                }
                //if there are no unlinked information, the operation is a success
                if (count == 0)
                {
                    checkInfo.Result = true;
                    checkInfo.AdditionalInfo = orphanLampMFList;
                }
                else
                {
                    checkInfo.Message = "Not all lamp MF are linked.!";
                    checkInfo.Result = false;
                    checkInfo.AdditionalInfo = orphanLampMFList;
                }
            }
            else
            {
                checkInfo.Result = false;
            }

            return checkInfo;
        }

        /// <summary>
        /// Same method as CheckLampMFOrphans, for the GeometryHeightLightEmittingObject table and
        /// its table id.
        /// </summary>
        public CheckInfo CheckGeoHeightLEOOrphans(bool transaction)
        {
            CheckInfo checkInfo = new CheckInfo();

            //if the connection was successful
            if (_dbi.State == ConnectionState.Open)
            {
                string query = "SELECT ChildID FROM Link WHERE Link.ChildTableNameID = [ChildTable:];";

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("ChildTable", OleDbType.Integer, (int)StructureEnums.TableNames.GeometryHeightLightEmittingObject));
                DataTable result = ExecuteDBQuery(query, parameters, transaction);
                int count = result.Rows.Count;
                StringBuilder childIdStr = new StringBuilder("(");
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int childId = Convert.ToInt32(result.Rows[i]["ChildID"]);
                        childIdStr.Append(childId + ",");
                    }
                    childIdStr.Remove(childIdStr.Length - 1, 1);
                    childIdStr.Append(")");
                }
                else
                {
                    childIdStr.Append("-1)");
                }

                // The list holds only ints from Convert.ToInt32 or "-1", so the pasted text
                // contains only digits, minus signs, commas and brackets.
                query = "SELECT ID FROM GeometryHeightLightEmittingObject WHERE ID NOT IN " + childIdStr;
                result = ExecuteDBQuery(query, null, transaction);
                count = result.Rows.Count;

                List<int> orphanGeoHeightLEOList = new List<int>();

                //count unlinked geometry height LEO entries
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int id = Convert.ToInt32(result.Rows[i]["ID"]);
                        orphanGeoHeightLEOList.Add(id);
                    }
                }
                //if there are no unlinked information, the operation is a success
                if (count == 0)
                {
                    checkInfo.Result = true;
                    checkInfo.AdditionalInfo = orphanGeoHeightLEOList;
                }
                else
                {
                    checkInfo.Message = "Not all geometry height leo entries are linked.!";
                    checkInfo.Result = false;
                    checkInfo.AdditionalInfo = orphanGeoHeightLEOList;
                }
            }
            else
            {
                checkInfo.Result = false;
            }

            return checkInfo;
        }

        /// <summary>
        /// Returns the ids of nodes linked to an Information row with the same type, DialDefined
        /// and numeric value, and content that matches.
        /// </summary>
        public List<int> GetNodeIdsWithInformation(Information information, bool useTransaction) {
            List<int> result = new List<int>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                            new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("InformationTypeID:", OleDbType.Integer, information.InformationTypeID));
            parameters.Add(new OleDatabaseCommandParameter("DialDefined:", OleDbType.Integer, information.DialDefined));
            parameters.Add(new OleDatabaseCommandParameter("Content:", OleDbType.VarWChar, information.Content));
            parameters.Add(new OleDatabaseCommandParameter("NumericContent:", OleDbType.Double, information.NumericContent));
            // Content is compared with Like, so wildcard characters in information.Content act as
            // a pattern instead of literal text. The DataTable is disposed once the ids are read.
            using (DataTable dt = ExecuteDBQuery("SELECT InformationLink.ParentID AS NodeID FROM Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID WHERE (((Information.InformationTypeID)=[InformationTypeID:]) AND ((Information.DialDefined)=[DialDefined:]) AND ((Information.Content) Like [Content:]) AND ((Information.NumericContent)=[NumericContent:]));", parameters, useTransaction))
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row[0] != DBNull.Value)
                    {
                        // An unboxing cast, so the ParentID column must come back as a 32-bit
                        // integer.
                        result.Add((int)row[0]);
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Counts every Node row; -1 is returned only if the count query yields no row at all.
        /// </summary>
        public int GetNoNodes(bool transaction)
        {
            DataTable result = ExecuteDBQuery("SELECT count(ID) AS NoNodes FROM Node", null, transaction);
            if (result.Rows.Count > 0)
            {
                return Convert.ToInt32(result.Rows[0]["NoNodes"]);
            }
            return -1;
        }

        /// <summary>
        /// Compacts and repairs the database. 
        /// Only used for Access databases
        /// </summary>
        public void RepairAndCompactDatabase()
        {
            // Compacts the file at the path from RepositoryStorage into a ".BAK" copy, then
            // replaces the original with that copy. Nothing happens when the file does not exist.
            RepositoryStorage rs = Locator.Resolve<RepositoryStorage>();
            if (System.IO.File.Exists(rs.DbPath))
            {

                var je = new JRO.JetEngineClass();

                string path = rs.DbPath;
                je.CompactDatabase("Data Source=" + path, "Data Source=" + path + ".BAK");

                // The original is deleted only once the compacted copy exists, so a compaction
                // that produced no file leaves the original in place.
                if(System.IO.File.Exists(path + ".BAK"))
                {
                    System.IO.File.Delete(path);
                    System.IO.File.Move(path + ".BAK", path);
                }                
            }
        }

        /// <summary>
        /// Counts the nodes of one type; -1 means the query yielded no row.
        /// </summary>
        public int GetNoNodesByType(StructureEnums.NodeTypes nodeType, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)nodeType));
            DataTable result = ExecuteDBQuery("SELECT count(ID) AS NoNodes FROM Node WHERE NodeTypeID=[NodeTypeID:]", parameters, transaction);
            if (result.Rows.Count > 0)
            {
                return Convert.ToInt32(result.Rows[0]["NoNodes"]);
            }
            return -1;
        }

        /// <summary>
        /// Counts the nodes matching both type and subtype.
        /// </summary>
        public int GetNoNodesByType(StructureEnums.NodeTypes nodeType, StructureEnums.NodeSubTypes nodeSubType, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)nodeType));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)nodeSubType));
            DataTable result = ExecuteDBQuery("SELECT count(ID) AS NoNodes FROM Node WHERE NodeTypeID=[NodeTypeID:] AND NodeSubTypeID=[NodeSubTypeID:]", parameters, transaction);
            if (result.Rows.Count > 0)
            {
                return Convert.ToInt32(result.Rows[0]["NoNodes"]);
            }
            return -1;
        }

        /// <summary>
        /// tableName is pasted into the SQL text as written, so it must be an existing table name.
        /// The parameter collection stays empty.
        /// </summary>
        public int GetNoEntries(string tableName, bool transaction)
        {
            string query = "SELECT count(*) AS NoEntries FROM " + tableName;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            DataTable result = ExecuteDBQuery(query, parameters, transaction);
            if (result.Rows.Count > 0)
            {
                return Convert.ToInt32(result.Rows[0]["NoEntries"]);
            }
            return -1;
        }

        /// <summary>
        /// Removes every NodeLink row under the parent; the child Node rows stay.
        /// </summary>
        public void DeleteSubNodeLinks(int parentID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ParentID", OleDbType.Integer, parentID));
            ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ParentID=[ParentID:]", parameters, transaction);
        }

        /// <summary>
        /// Deletes in groups of 1000 ids to keep the IN list short. The loop runs Count / 1000 + 1
        /// times: 2500 ids give groups of 1000, 1000 and 500, while 2000 ids end in an empty third
        /// group that returns early. An empty list returns before any query runs.
        /// </summary>
        public void DeleteInformation(List<int> infoIDs, bool transaction)
        {
            int chunkSize = 1000;
            for(int i = 0; i <= (infoIDs.Count / chunkSize); ++i)
            {
                var idStr = infoIDs.Skip(i * chunkSize).Take(chunkSize).Aggregate(string.Empty, (current, id) => (current + id + ","));
                idStr = idStr.TrimEnd(',');
                if(idStr == string.Empty)
                {
                    return;
                }
                var query = "DELETE FROM Information WHERE ID In (" + idStr + ")";
                ExecuteDBNonQuery(query, null, transaction);
            }
        }
        /// <summary>
        /// Same grouping as DeleteInformation, for LanguageDependentInfo. Every language row with a
        /// listed ID is deleted.
        /// </summary>
        public void DeleteLangDepInformation(List<int> infoIDs, bool transaction)
        {
            int chunkSize = 1000;
            for (int i = 0; i <= (infoIDs.Count / chunkSize); ++i)
            {
                var idStr = infoIDs.Skip(i * chunkSize).Take(chunkSize).Aggregate(string.Empty, (current, id) => (current + id + ",")); idStr = idStr.TrimEnd(',');
                if (idStr == string.Empty)
                {
                    return;
                }
                var query = "DELETE FROM LanguageDependentInfo WHERE ID In (" + idStr + ")";
                ExecuteDBNonQuery(query, null, transaction);
            }
        }

        /// <summary>
        /// Merges all language rows of one ID into a single object, with langID's text as Content.
        /// Returns null when no row has that ID.
        /// </summary>
        public LanguageDependentInformation GetLanguageDependentInformation(int ldiID, int langID,
                                                                 bool transaction)
        {
            LanguageDependentInformation ldi = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, ldiID));
            DataTable result = ExecuteDBQuery(
                "SELECT * FROM LanguageDependentInfo WHERE ID=[ID:]"
                , parameters
                , transaction);
            int len = result.Rows.Count;
            for (int i = 0; i < len; i++)
            {
                int id = Convert.ToInt32(result.Rows[i]["ID"]);
                int dialDefined = Convert.ToInt32(result.Rows[i]["DialDefined"]);
                int typeId = Convert.ToInt32(result.Rows[i]["LanguageDependentInfoTypeID"]);
                int lang = Convert.ToInt32(result.Rows[i]["LanguageID"]);
                string content = ((string)result.Rows[i]["Content"]).Trim();
                string linkType = string.Empty;

                try
                {
                    // linkType stays empty unless the result has a column with that exact name;
                    // errors while reading it are swallowed.
                    if (result.Columns.IndexOf("LanguageDependentInfoLink.TypeName") >= 0)
                    {
                        linkType = result.Rows[i]["LanguageDependentInfoLink.TypeName"].ToString();
                    }
                }
                catch
                {
                }

                // The first row decides how the object is built, the same way as in the list
                // methods.
                if (ldi == null)
                {
                    if (lang == langID)
                    {
                        ldi = new LanguageDependentInformation
                            {
                                ID = id,
                                Content = content,
                                InformationTypeID = typeId,
                                DialDefined = dialDefined,
                                LangID = lang,
                                TypeName = linkType
                            };
                    }
                    else
                    {
                        ldi = new LanguageDependentInformation
                            {
                                ID = id, 
                                InformationTypeID = typeId, 
                                DialDefined = dialDefined, 
                                LangID = langID, 
                                TypeName = linkType
                            };
                        ldi.Translations.Add(lang, content);
                    }
                }
                else
                {
                    if (lang == langID)
                    {
                        ldi.Content = content;
                    }
                    else
                    {
                        // Unlike the list methods this uses Add without checking, so two rows for
                        // the same ID and language throw ArgumentException.
                        ldi.Translations.Add(lang, content);
                    }
                }
            }

            return ldi;
        }

        /// <summary>
        /// Updates the text of the row for the object's own language and returns false unless
        /// exactly one row changed. With SaveTranslations set, each translation is updated as well,
        /// or inserted when its update does not change exactly one row. The result turns false only
        /// if such an insert fails.
        /// </summary>
        public bool UpdateLanguageDependentInfo(LanguageDependentInformation langDepInfo, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, langDepInfo.Content));
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, langDepInfo.ID));
            parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langDepInfo.LangID));
            if (ExecuteDBNonQuery("UPDATE LanguageDependentInfo SET Content=[Content:] WHERE ID=[ID:] AND LanguageID=[LangID:]", parameters, transaction) != 1)
            {
                return false;
            }

            bool isSucceeded = true;
            if (langDepInfo.SaveTranslations)
            {
                foreach (KeyValuePair<int, string> translateValue in langDepInfo.Translations)
                {
                    parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, translateValue.Value));
                    parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, langDepInfo.ID));
                    parameters.Add(new OleDatabaseCommandParameter("LangID", OleDbType.Integer, translateValue.Key));
                    if (ExecuteDBNonQuery("UPDATE LanguageDependentInfo SET Content=[Content:] WHERE ID=[ID:] AND LanguageID=[LangID:]", parameters, transaction) != 1)
                    {
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, langDepInfo.ID));
                        parameters.Add(new OleDatabaseCommandParameter("LanguageID", OleDbType.Integer, translateValue.Key));
                        parameters.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, langDepInfo.DialDefined));
                        parameters.Add(new OleDatabaseCommandParameter("LanguageDependentInfoTypeID", OleDbType.Integer, langDepInfo.InformationTypeID));
                        parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, translateValue.Value));
                        // For example, if ID 12 has no row for language 3 yet, the update changes
                        // 0 rows and a row for language 3 is inserted with the record's
                        // DialDefined and type.
                        isSucceeded &= ExecuteDBNonQuery("INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, LanguageDependentInfoTypeID, Content) VALUES ([ID:], [LanguageID:], [DialDefined:], [LanguageDependentInfoTypeID:], [Content:])", parameters, transaction) == 1;
                    }
                }
            }

            return isSucceeded;
        }

        /// <summary>
        /// A node counts as marked deleted when it links an Information row of type Path, with
        /// DialDefined 1 and Content equal to the text "0". Otherwise ArticleRepository is asked
        /// for the article status, and the node counts as deleted when that status has the bit
        /// worth 16 set.
        /// </summary>
        public bool IsNodeMarkedDeleted(int nodeId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId));
            parameters.Add(new OleDatabaseCommandParameter("Status", OleDbType.VarWChar, Convert.ToString(0)));
            parameters.Add(new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)StructureEnums.InfoTypes.Path));

            DataTable result = ExecuteDBQuery("SELECT Node.ID, Node.NodeTypeID\r\n" +
                    "            FROM Information INNER JOIN (Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) ON Information.ID = InformationLink.ChildID\r\n" +
                    "            WHERE Node.ID=[NodeID:] AND Information.Content=[Status:] AND Information.DialDefined=1 AND Information.InformationTypeID=[InfoType:]", parameters, transaction);

            if (result.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                ArticleRepository repo = Locator.Resolve<ArticleRepository>();
                int editStatus = repo.GetArticleStatus(nodeId, transaction);

                return ((editStatus & 16) == 16);
            }
        }

        /// <summary>
        /// Returns the node's parents through NodeLink in SortNo order; parents whose type or
        /// subtype has no lookup row are dropped by the inner joins.
        /// </summary>
        public List<Node> GetTopNodes(int nodeId, bool transaction)
        {
            List<Node> topNodes = new List<Node>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID:", OleDbType.Integer, nodeId));
            DataTable topNodeTable = ExecuteDBQuery(
                    "SELECT Node.ID AS ParentID, Node.NodeTypeID, Node.NodeSubTypeID\r\n" +
                    "            FROM ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID) INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID\r\n" +
                    "            WHERE NodeLink.ChildID=[NodeID:]\r\n" +
                    "            ORDER BY NodeLink.SortNo", parameters, transaction);
            foreach (DataRow currentNode in topNodeTable.Rows)
            {
                int nodeId1 = Convert.ToInt32(currentNode["ParentID"]);
                int type = Convert.ToInt32(currentNode["NodeTypeID"]);
                int subType = Convert.ToInt32(currentNode["NodeSubTypeID"]);
                StructureEnums.NodeTypes nodeTypes = (StructureEnums.NodeTypes)type;
                StructureEnums.NodeSubTypes nodeSubTypes = (StructureEnums.NodeSubTypes)subType;

                topNodes.Add(new Node(nodeId1, nodeTypes, nodeSubTypes));
            }

            return topNodes;
        }

        /// <summary>
        /// Finds the nodes whose Link rows point to row id of table tableId, for children that are
        /// not nodes. They are returned in Link.SortNo order.
        /// </summary>
        public List<Node> GetTopNodes(int id, int tableId, bool transaction)
        {
            List<Node> topNodes = new List<Node>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID:", OleDbType.Integer, id));
            parameters.Add(new OleDatabaseCommandParameter("TableNameID:", OleDbType.Integer, tableId));
            DataTable topNodeTable = ExecuteDBQuery(
                    "SELECT Node.ID AS ParentID, Node.NodeTypeID, Node.NodeSubTypeID\r\n" +
                    "            FROM ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID) INNER JOIN [Link] ON Node.ID = [Link].ParentID\r\n" +
                    "            WHERE [Link].ChildID=[NodeID:] AND [Link].ChildTableNameID=[TableNameID:]\r\n" +
                    "            ORDER BY [Link].SortNo", parameters, transaction);

            foreach (DataRow currentNode in topNodeTable.Rows)
            {
                int nodeId = Convert.ToInt32(currentNode["ParentID"]);
                int type = Convert.ToInt32(currentNode["NodeTypeID"]);
                int subType = Convert.ToInt32(currentNode["NodeSubTypeID"]);
                StructureEnums.NodeTypes nodeTypes = (StructureEnums.NodeTypes)type;
                StructureEnums.NodeSubTypes nodeSubTypes = (StructureEnums.NodeSubTypes)subType;

                topNodes.Add(new Node(nodeId, nodeTypes, nodeSubTypes));
            }

            return topNodes;
        }

        /// <summary>
        /// Returns all nodes matching both type and subtype exactly; unlike GetParentNodes, a
        /// negative value matches nothing.
        /// </summary>
        public List<Node> GetNodeListByType(int nodeType, int nodeSubType, bool transaction)
        {
            List<Node> nodes = new List<Node>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("nodeType:", OleDbType.Integer, nodeType));
            parameters.Add(new OleDatabaseCommandParameter("nodeSubType:", OleDbType.Integer, nodeSubType));

            DataTable resultTable = ExecuteDBQuery("SELECT ID, NodeTypeID, NodeSubTypeID FROM Node \r\n" +
                "                WHERE NodeTypeID = [nodeType:] AND NodeSubTypeID = [nodeSubType:];", parameters, transaction);

            foreach (DataRow currentNode in resultTable.Rows)
            {
                int id = Convert.ToInt32(currentNode["ID"]);
                int subId = Convert.ToInt32(currentNode["NodeTypeID"]);
                int subsubID = Convert.ToInt32(currentNode["NodeSubTypeID"]);

                StructureEnums.NodeTypes inType = (StructureEnums.NodeTypes)subId;
                StructureEnums.NodeSubTypes subInType = (StructureEnums.NodeSubTypes)subsubID;

                nodes.Add(new Node(id, inType, subInType));
            }

            return nodes;
        }

        /// <summary>
        /// Returns the node linked to the first Information row whose Content equals updateGuid,
        /// with no check on the information type. Returns null when none matches.
        /// </summary>
        public Node GetNodeByUpdateGUID(string updateGuid, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            var guidParam = new OleDatabaseCommandParameter("GUID", OleDbType.VarWChar, updateGuid);

            parameters.Add(guidParam);

            DataTable foundNode = ExecuteDBQuery("SELECT " +
                                                 " Node.ID AS NodeID, Node.NodeTypeID, Node.NodeSubTypeID " +
                                                 "FROM Information INNER JOIN (Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) ON Information.ID = InformationLink.ChildID " +
                                                 "WHERE (((Information.Content)=[GUID:]));", parameters, transaction);
            if(foundNode.Rows.Count > 0)
            {
                int id = Convert.ToInt32(foundNode.Rows[0]["NodeID"].ToString());
                int type = Convert.ToInt32(foundNode.Rows[0]["NodeTypeID"].ToString());
                int subType = Convert.ToInt32(foundNode.Rows[0]["NodeSubTypeID"].ToString());

                return new Node(id, (StructureEnums.NodeTypes)type, (StructureEnums.NodeSubTypes)subType);
            }

            return null;
        }

        /// <summary>
        /// Returns the parents of a node, optionally filtered. A negative nodeType or nodeSubType
        /// turns that filter off inside the SQL itself, and parents with ID 10 or below are never
        /// returned. Each placeholder is used twice in the query but has only one parameter.
        /// </summary>
        public List<Node> GetParentNodes(int childNodeId, int nodeType, int nodeSubType, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("id", OleDbType.Integer, childNodeId));
            parameters.Add(new OleDatabaseCommandParameter("nodeType", OleDbType.Integer, nodeType));
            parameters.Add(new OleDatabaseCommandParameter("nodeSubType", OleDbType.Integer, nodeSubType));

            DataTable result = ExecuteDBQuery(
                "SELECT l.ParentID, l.ChildID, n.NodeTypeID, n.NodeSubTypeID FROM NodeLink as l INNER JOIN Node as n ON l.ParentID = n.ID WHERE l.ChildID = [id:] AND " +
                "\t([nodeType:] < 0 OR n.NodeTypeID = [nodeType:]) AND " +
                "\t([nodeSubType:] < 0 OR n.NodeSubTypeID = [nodeSubType:]) AND " +
                "   l.ParentID > 10 ORDER BY l.SortNo;", parameters, transaction);

            return (from row in result.Rows.Cast<DataRow>()
                    let id = Convert.ToInt32(row["ParentID"])
                    let typeId = Convert.ToInt32(row["NodeTypeID"])
                    let subTypeId = Convert.ToInt32(row["NodeSubTypeID"])
                    let type = (StructureEnums.NodeTypes)typeId
                    let subType = (StructureEnums.NodeSubTypes)subTypeId
                    select new Node(id, type, subType)).ToList();
        }

        /// <summary>
        /// An iterator: the query runs only when enumeration starts, not when the method is called,
        /// so the transaction state at that moment applies. It returns type 0, subtype 0 nodes that
        /// have a child of type 33, subtype 0; a node with several such children appears several
        /// times.
        /// </summary>
        public IEnumerable<int> GetAllRegionalizedArticleNodeIds(bool transaction) {
            DataTable result = ExecuteDBQuery("SELECT ArticleNode.ID\r\n" +
                                                "            FROM Node AS ArticleNode INNER JOIN (Node AS RegionNode INNER JOIN NodeLink ON RegionNode.ID = NodeLink.ChildID) ON\r\n" +
                                                "            ArticleNode.ID = NodeLink.ParentID\r\n" +
                                                "            WHERE (((ArticleNode.NodeTypeID)=0) AND ((ArticleNode.NodeSubTypeID)=0) AND \r\n" +
                                                "            ((RegionNode.NodeTypeID)=33) AND ((RegionNode.NodeSubTypeID)=0))",null,transaction);
            foreach (DataRow row in result.Rows) {
                yield return Convert.ToInt32(row[0]);
            }
        }

        #region Helper Classes

        /// <summary>
        /// Holds one row from the first pass of GetLanguageDependentInformationListWithSortNo, so
        /// the grouping loop can work on plain values after all rows are read.
        /// </summary>
        private class LangDepInfoPlain
        {
            public int ID { get; set; }

            public int LanguageId { get; set; }

            public int DialDefined { get; set; }

            public string Content { get; set; }

            public int TypeID { get; set; }

            public int SortNo { get; set; }

            public string TypeName { get; set; }
        }
        #endregion
    }
}
