/*
 * Database-wide maintenance: a key/value status table, a recursive check of the node-link tree
 * against type rules, PostgreSQL login-role management and emptying of data tables.
 * CheckDBStructure verifies the two base nodes, then walks the tree depth-first from node 1
 * through GetChildren. GetChildren queries each node's children, tests them with
 * IsValidChildNumber, IsValidLink, IsLoopFree and LCTest, and adds to one error count passed by
 * ref. The article total and progress counter are fields that CheckDBStructure resets, so
 * concurrent checks on one instance would share them. The user methods act only when DBMSType is
 * PostgreSQL.
 */
namespace Structure.Repositories {
    using Dial.Data.OleDatabases;
    using Dial.Security.Cryptography;
    using Structure;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>Summary description for DatabaseRepository</summary>
    internal class DatabaseRepository : DataRepository {
        /// <summary>
        /// Number of Article nodes, taken at the start of CheckDBStructure; it is the divisor for
        /// progress percentages, and 0 turns progress reporting off.
        /// </summary>
        private int m_NoArticles;

        /// <summary>
        /// Article nodes visited so far in the current walk; reset to 0 by CheckDBStructure.
        /// </summary>
        private int m_ProcessedArticles;

        public DatabaseRepository(DBI.DBI dbi) : base(dbi) {
        }

        /// <summary>
        /// Upsert by property: a SELECT decides between UPDATE and INSERT. Each parameter
        /// collection is filled in the order its placeholders appear in the statement (Value before
        /// Property in the UPDATE, Property before Value in the INSERT), so keep that order when
        /// editing.
        /// </summary>
        public void SetDataBaseStatus(string property, string value, bool transaction) {
            var sqlCmd = "SELECT [Property], [Value] FROM [_DatabaseStatus] WHERE [Property]=[Property:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter par = new OleDatabaseCommandParameter("Property", OleDbType.VarWChar, property);
            parCol.Add(par);

            if (this.ExecuteDBQuery(sqlCmd, parCol, transaction).Rows.Count > 0) {
                sqlCmd = "UPDATE [_DatabaseStatus] SET [Value]=[Value:] WHERE [Property]=[Property:]";
                parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                OleDatabaseCommandParameter par1 = new OleDatabaseCommandParameter("Value", OleDbType.VarWChar, value);
                OleDatabaseCommandParameter par2 = new OleDatabaseCommandParameter("Property", OleDbType.VarWChar, property);
                parCol.Add(par1);
                parCol.Add(par2);
                this.ExecuteDBNonQuery(sqlCmd, parCol, transaction);
            } else {
                sqlCmd = "INSERT INTO [_DatabaseStatus] ([Property], [Value]) VALUES ([Property:],[Value:])";
                parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                OleDatabaseCommandParameter par1 = new OleDatabaseCommandParameter("Property", OleDbType.VarWChar, property);
                OleDatabaseCommandParameter par2 = new OleDatabaseCommandParameter("Value", OleDbType.VarWChar, value);
                parCol.Add(par1);
                parCol.Add(par2);
                this.ExecuteDBNonQuery(sqlCmd, parCol, transaction);
            }
        }

        /// <summary>
        /// Returns null both when no row matches and when the stored Value is DBNull; otherwise the
        /// first matching row's Value.
        /// </summary>
        public string GetDatabaseStatus(string property, bool transaction) {
            string sqlCmd = "SELECT [Property], [Value] FROM [_DatabaseStatus] WHERE [Property]=[Property:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter par = new OleDatabaseCommandParameter("Property", OleDbType.VarWChar, property);
            parCol.Add(par);

            DataTable dt = this.ExecuteDBQuery(sqlCmd, parCol, transaction);

            if (dt.Rows.Count > 0) {
                return dt.Rows[0]["Value"] == DBNull.Value ? null : (string)dt.Rows[0]["Value"];
            }

            return null;
        }

        /// <summary>
        /// Produces the check result for a background worker, counting articles first for progress.
        /// If the connection is not Open, the result is false and no structure query runs. If the
        /// two base nodes are not both found, it fails with progress set to 100 and no walk.
        /// </summary>
        public CheckInfo CheckDBStructure(BackgroundWorker worker, DoWorkEventArgs e) {
            var structRepo = this.Locator.Resolve<StructureRepository>();
            this.m_ProcessedArticles = 0;
            this.m_NoArticles = structRepo.GetNoNodesByType(StructureEnums.NodeTypes.Article, false);
            var check = new CheckInfo {
                Name = "DB Struktur Check"
            };

            if (this._dbi.State == ConnectionState.Open) {
                // Initialstruktur
                var sqlQuery = "SELECT DISTINCT Node.[ID], Node.[Label] FROM ([Node] INNER JOIN NodeType ON Node.NodeTypeID = NodeType.ID )" + "WHERE (Node.[ID] = 1 AND Node.[Label] = \"Assigned\" AND NodeType.[Label] = \"Assigned\") OR (Node.[ID] = 0 AND Node.[Label] = \"NotAssigned\" AND NodeType.[Label] = \"NotAssigned\")";
                // Runs without a transaction, as does the walk below. It must return exactly two
                // rows: node 1 labelled Assigned with type Assigned, and node 0 labelled
                // NotAssigned with type NotAssigned.
                DataTable dt = this.ExecuteDBQuery(sqlQuery, null, false);
                int rows = dt.Rows.Count;
                if (rows != 2) {
                    check.Result = false;
                    check.Message = "Assigned- und/oder NotAssigned-Knoten fehlen oder sind fehlerhaft!";
                    worker.ReportProgress(100);
                } else {
                    int errors = 0;
                    // limit to first n entries
                    sqlQuery = "SELECT DISTINCT TOP 50 [ID], [Label] FROM [Node] WHERE [ID] = 1";
                    // Only rows with ID 1 are taken as roots. Each root's NodeInfo lists 1 as an
                    // ancestor, so any link back to node 1 is counted as a loop.
                    dt = this.ExecuteDBQuery(sqlQuery, null, false);
                    rows = dt.Rows.Count;
                    for (int row = 0; row < rows; row++) {
                        if (worker.CancellationPending) {
                            e.Cancel = true;
                            break;
                        }

                        int id = System.Convert.ToInt32(dt.Rows[row]["ID"]);
                        string label = (string)dt.Rows[row]["Label"];
                        var root = new TreeNode(label);
                        var nodeInfo = new NodeInfo(id, label);
                        nodeInfo.Ancestors.Add(1);
                        root.Tag = nodeInfo;
                        // scan childern
                        root = this.GetChildren(root, worker, ref errors, false);
                    }

                    // Any rule breach counted during the walk, including a loop, makes the check
                    // false. A walk cancelled before any breach was found still reports true, with
                    // e.Cancel set below.
                    if (errors == 0) {
                        check.Result = true;
                        check.Message = "Die Datenbankstruktur entspricht den gültigen Eingaberegeln!";
                    } else {
                        check.Result = false;
                        check.Message = "Die Datenbankstruktur entspricht nicht den gültigen Eingaberegeln!";
                    }
                }
            } else {
                check.Result = false;
                check.Message = "Die Datenbank konnte nicht geöffnet werden!";
            }

            // Also covers cancellation requested during GetChildren, whose loops break without
            // touching e.
            if (worker.CancellationPending) {
                e.Cancel = true;
            }

            return check;
        }

        /// <summary>
        /// Combination and optional types need at least two children, so a GeometryCombi with one
        /// child counts as an error. Any other type accepts any count, including none.
        /// </summary>
        private bool IsValidChildNumber(string nodeType, int noChildren) => nodeType switch {
            "GeometryCombi" => noChildren >= 2,
            "GeometryOptionals" => noChildren >= 2,
            "FileCombi" => noChildren >= 2,
            "MountingOptionals" => noChildren >= 2,
            "GeometryCombiOptionals" => noChildren >= 2,
            "LampOptionals" => noChildren >= 2,
            _ => true,
        };

        /// <summary>
        /// Detects a cycle: the child is rejected when its ID already appears in the parent's
        /// ancestor list. Example: parent 9 with ancestors 1 and 5 linking to node 5 fails.
        /// </summary>
        private bool IsLoopFree(TreeNode parent, TreeNode child) {
            var parentInfo = (NodeInfo)parent.Tag;
            var childInfo = (NodeInfo)child.Tag;

            if (parentInfo.Ancestors.Contains(childInfo.ID)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// One depth-first step of the walk. The node's children are read from NodeLink with their
        /// type and subtype labels, checked and attached to the TreeNode. Only then is each
        /// attached child expanded recursively, sharing errors by ref; the same node is returned.
        /// </summary>
        private TreeNode GetChildren(TreeNode node, BackgroundWorker worker, ref int errors, bool transaction) {
            var nodeInfo = (NodeInfo)node.Tag;

            // Progress counts Article nodes only. With 40 of 160 visited, 40 / 160.0 * 100 = 25 is
            // reported; a total of 0 skips reporting.
            if (nodeInfo.Type == "Article") {
                this.m_ProcessedArticles++;
                if (this.m_NoArticles != 0) {
                    double percentage = this.m_ProcessedArticles / (double)this.m_NoArticles * 100;
                    if (worker.WorkerReportsProgress) {
                        worker.ReportProgress((int)percentage);
                    }
                }
            }

            int parentId = nodeInfo.ID;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCol = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter par = new OleDatabaseCommandParameter("nodeID", OleDbType.Integer, parentId);
            parCol.Add(par);

            // Returns one row per distinct child, type label and subtype label, and that row count
            // is what IsValidChildNumber judges.
            DataTable dt = this.ExecuteDBQuery("SELECT DISTINCT NodeLink.ChildID, NodeType.[Label], NodeSubType.[Label] AS SubType " + "FROM ((NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) INNER JOIN NodeSubType ON Node.NodeSubTypeID = NodeSubType.ID " + "WHERE (((NodeLink.ParentID)=[nodeID:]))", parCol, transaction);
            int rows = dt.Rows.Count;
            if (!this.IsValidChildNumber(nodeInfo.Type, rows)) {
                errors++;
            }

            if (rows > 0) {
                for (int row = 0; row < rows; row++) {
                    if (worker.CancellationPending) {
                        break;
                    }

                    int id = System.Convert.ToInt32(dt.Rows[row]["ChildID"]);
                    string label = (string)dt.Rows[row]["Label"];
                    string subType = (string)dt.Rows[row]["SubType"];

                    // A disallowed parent/child type pair is counted, but the child is still
                    // attached and walked.
                    if (!this.IsValidLink(nodeInfo.Type, label)) {
                        errors++;
                    }

                    var child = new TreeNode(label);
                    var childInfo = new NodeInfo(id, label);
                    // The child's ancestors are the parent's ancestors plus the parent's own ID,
                    // which IsLoopFree and the deeper recursion rely on.
                    childInfo.Ancestors.AddRange(nodeInfo.Ancestors);
                    childInfo.Ancestors.Add(nodeInfo.ID);
                    childInfo.SubType = subType;
                    child.Tag = childInfo;
                    // A loop is counted once and the remaining rows of this parent are skipped.
                    // The looping child is not attached, so the walk never follows the cycle.
                    if (!this.IsLoopFree(node, child)) {
                        errors++;
                        break;
                    }

                    _ = node.Nodes.Add(child);
                    // Runs after attaching. It reads parent.Parent, which was set when the parent
                    // itself was attached and is null only for the root.
                    if (!this.LCTest(node, child)) {
                        errors++;
                    }
                }

                // child nodes of parent nodes
                foreach (TreeNode child in node.Nodes) {
                    if (worker.CancellationPending) {
                        break;
                    }

                    _ = this.GetChildren(child, worker, ref errors, transaction);
                }
            }

            return node;
        }

        /// <summary>
        /// Whitelist of the child node types allowed under each parent type. File accepts no
        /// children. A type with no case here, such as Range or DesignCriterion, falls to the
        /// default and accepts none, so any child under it counts as an error.
        /// </summary>
        private bool IsValidLink(string parentType, string childType) => parentType switch {
            "Assigned" => new[] {
                childType.Equals("Range"),
                childType.Equals("Article")
            }.Any(b => b),
            "NotAssigned" => new[] {
                childType.Equals("Assigned")
            }.Any(b => b),
            "Article" => new[] {
                childType.Equals("Geometry"),
                childType.Equals("GeometryCombi"),
                childType.Equals("GeometryOptionals"),
                childType.Equals("GeometryCombiOptionals"),
                childType.Equals("Language"),
                childType.Equals("Country"),
                childType.Equals("File"),
                childType.Equals("FileCombi"),
                childType.Equals("Mounting"),
                childType.Equals("MountingOptionals"),
                childType.Equals("Group"),
                childType.Equals("DesignCriterion"),
            }.Any(b => b),
            "GeometryCombi" => new[] {
                childType.Equals("Geometry"),
                childType.Equals("GeometryCombi"),
                childType.Equals("GeometryOptionals"),
                childType.Equals("GeometryCombiOptionals"),
                childType.Equals("Language"),
                childType.Equals("Country"),
                childType.Equals("File"),
                childType.Equals("Mounting"),
                childType.Equals("MountingOptionals")
            }.Any(b => b),
            "GeometryCombiOptionals" => new[] {
                childType.Equals("GeometryCombi")
            }.Any(b => b),
            "Geometry" => new[] {
                childType.Equals("Language"),
                childType.Equals("Country"),
                childType.Equals("File"),
                childType.Equals("DesignCriterion"),
                childType.Equals("LampOptionals"),
                childType.Equals("Mounting"),
                childType.Equals("MountingOptionals")
            }.Any(b => b),
            "GeometryOptionals" => new[] {
                childType.Equals("Geometry")
            }.Any(b => b),
            "File" => false,
            "Language" => new[] {
                childType.Equals("Country"),
                childType.Equals("File")
            }.Any(b => b),
            "Mounting" => new[] {
                childType.Equals("Language"),
                childType.Equals("Country"),
                childType.Equals("File")
            }.Any(b => b),
            "MountingOptionals" => new[] {
                childType.Equals("Mounting")
            }.Any(b => b),
            "Country" => new[] {
                childType.Equals("Language"),
                childType.Equals("File")
            }.Any(b => b),
            "Group" => new[] {
                childType.Equals("Language"),
                childType.Equals("Country"),
                childType.Equals("File"),
            }.Any(b => b),
            _ => false,
        };

        /// <summary>
        /// Rejects three consecutive Language/Country levels. Country under Language under Country
        /// fails, as does Language under Language under Country, while a two-level Language to
        /// Country link passes. Children of the root have no grandparent and always pass.
        /// </summary>
        private bool LCTest(TreeNode parent, TreeNode child) {
            if (parent.Parent != null) {
                var grandParentInfo = (NodeInfo)parent.Parent.Tag;
                var parentInfo = (NodeInfo)parent.Tag;
                var childInfo = (NodeInfo)child.Tag;

                if (grandParentInfo.Type == "Language" || grandParentInfo.Type == "Country") {
                    if ((parentInfo.Type == "Language" || parentInfo.Type == "Country") && (childInfo.Type == "Language" || childInfo.Type == "Country")) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// PostgreSQL only; other databases get an empty table. Lists the login-capable roles whose
        /// names match LIKE with the upper-cased licensee from the configured license key followed
        /// by _%, in a Username column.
        /// </summary>
        public DataTable GetUserTable() {
            DataTable dt = new DataTable();
            if (DataRepository.DBMSType == StructureEnums.DatabaseTypes.PostGreSQL) {
                var licSerial = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper();
                var sqlCmd = "SELECT rolname AS [Username] FROM pg_roles WHERE rolname LIKE \"" + licSerial + "_%\" AND rolcanlogin = \"true\"";
                dt = this.ExecuteDBQuery(sqlCmd, null, false);
            }

            return dt;
        }

        /// <summary>
        /// The role name is the upper-cased licensee, an underscore and the trimmed user name, so
        /// licensee ab and user " user1 " give AB_user1. The role is created by the create_user_log
        /// database function with the trimmed password and the product version. It is then granted
        /// the group role Users_ plus licensee, both inside one transaction.
        /// </summary>
        public void CreateUser(string userName, string password) {
            if (DataRepository.DBMSType == StructureEnums.DatabaseTypes.PostGreSQL) {
                this.BeginTransaction();
                var licSerial = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper();
                var sqlCmd = "SELECT create_user_log('" + EscapeSqlLiteral(licSerial + "_" + userName.Trim()) + "','" + EscapeSqlLiteral(password.Trim()) + "','" + EscapeSqlLiteral(Application.ProductVersion) + "');";
                _ = this._dbi.ExecuteDBNonQueryRaw(sqlCmd, true);
                sqlCmd = "GRANT \"" + EscapeSqlIdentifier("Users_" + licSerial) + "\" TO \"" + EscapeSqlIdentifier(licSerial + "_" + userName.Trim()) + "\"";
                _ = this._dbi.ExecuteDBNonQueryRaw(sqlCmd, true);
                this.EndTransaction();
            }
        }

        /// <summary>
        /// Sets a new encrypted password on the same licensee-prefixed role name that CreateUser
        /// builds. The password is trimmed first, so surrounding spaces are not part of it.
        /// </summary>
        public void ChangeUserPassword(string userName, string password) {
            if (DataRepository.DBMSType == StructureEnums.DatabaseTypes.PostGreSQL) {
                this.BeginTransaction();
                var licSerial = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper();
                var sqlCmd = "ALTER ROLE \"" + EscapeSqlIdentifier(licSerial + "_" + userName.Trim()) + "\" WITH ENCRYPTED PASSWORD '" + EscapeSqlLiteral(password.Trim()) + "'";
                _ = this._dbi.ExecuteDBNonQueryRaw(sqlCmd, true);
                this.EndTransaction();
            }
        }

        /// <summary>
        /// Passes the trimmed name to delete_user_log without adding the licensee prefix, so
        /// callers supply the full role name as GetUserTable lists it. Returns the function's first
        /// value as a bool, and false when there is no row or the database is not PostgreSQL.
        /// </summary>
        public bool DeleteUser(string userName) {
            if (DataRepository.DBMSType == StructureEnums.DatabaseTypes.PostGreSQL) {
                var ok = false;
                this.BeginTransaction();
                var sqlCmd = "SELECT delete_user_log('" + EscapeSqlLiteral(userName.Trim()) + "', '" + EscapeSqlLiteral(Application.ProductVersion) + "');";
                DataTable dt = this._dbi.ExecuteDBQueryRaw(sqlCmd, true);
                if (dt.Rows.Count > 0) {
                    ok = System.Convert.ToBoolean(dt.Rows[0][0]);
                }

                this.EndTransaction();
                return ok;
            }

            return false;
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' literal, so it's becomes it''s; null is
        /// returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value) {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles double quotes for use inside a quoted identifier; null is returned as null.
        /// </summary>
        private static string EscapeSqlIdentifier(string value) {
            return value == null ? value : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Löscht alle Inhalte in allen Tabellen der <see cref="DBITable"/>
        /// die von DBA "verwaltet" werden.
        /// </summary>
        /// <returns>
        /// 1 - success
        /// -1 - fail
        /// </returns>
        public int ClearAllTablesInOldDB(bool transaction) {
            // Tables in this list keep their rows; every other table that DBGetTableNames reports
            // is emptied.
            List<string> exceptionTabNames = new List<string>();
            // "systeminterne Tabellen"
            exceptionTabNames.Add("_Criteria");
            exceptionTabNames.Add("_CriteriaNames");
            exceptionTabNames.Add("_CriteriaTables");
            exceptionTabNames.Add("_ReturnFields");
            exceptionTabNames.Add("_Tables");
            // "Hilfstabellen"
            exceptionTabNames.Add("CIELampType");
            exceptionTabNames.Add("CIELightEmittingObjType");
            exceptionTabNames.Add("DataItemType");
            exceptionTabNames.Add("Language");
            exceptionTabNames.Add("LumDistType");
            exceptionTabNames.Add("MountingType");
            exceptionTabNames.Add("ReferencePlane");
            exceptionTabNames.Add("ProductType");
            exceptionTabNames.Add("Shape2D");
            exceptionTabNames.Add("Shape3D");
            int result = 0;

            // löschen bis alles wirklich leer ist, notwendig wegen interner 
            // Verbindungen ohne ON CASCADE-Anweisung.
            for (int i = 0; i < 3; i++) {
                // result is reset on each pass, so the return value reflects only the third pass.
                // A table that fails in pass one but clears later still yields 1, and the initial
                // 0 is never returned.
                result = 1;
                ArrayList TableNames = this.DBGetTableNames(transaction);
                for (int tabNameCount = 0; tabNameCount < TableNames.Count; tabNameCount++) {
                    if (!exceptionTabNames.Contains(TableNames[tabNameCount].ToString()) && !this.DBClearTable(TableNames[tabNameCount].ToString(), transaction)) {
                        result = -1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the table names from MSysObjects, sorted by name, and collects the first column of
        /// each row into an ArrayList.
        /// </summary>
        private ArrayList DBGetTableNames(bool transaction) {
            string sqlCmd = "SELECT Name FROM MSysObjects WHERE Type=1 AND Flags=0 ORDER BY Name ;";
            DataTable dt = this.ExecuteDBQuery(sqlCmd, null, transaction);
            ArrayList TableNames = new ArrayList();
            for (int i = dt.Rows.Count, row = 0; row < i; row++) {
                _ = TableNames.Add(dt.Rows[row][0]);
            }

            return TableNames;
        }

        /// <summary>
        /// Any exception while deleting is swallowed and reported as false, so the failure only
        /// shows in the caller's result and the table is tried again on the next pass.
        /// </summary>
        private bool DBClearTable(string TabName, bool transaction) {
            try {
                string sqlCmd = "DELETE * FROM [" + TabName + "] ;";
                _ = this.ExecuteDBNonQuery(sqlCmd, null, transaction);
                return true;
            } catch {
                return false;
            }
        }
    }
}
