/*
 * Runs SQL taken from the repositories through DBI, OleDatabaseAccess and DBA on a fresh template
 * database per test. It checks how JET binds named placeholders and handles TOP, joined and star
 * DELETE forms, @@IDENTITY and result types. Parameters turns flat name/value pairs into integer
 * parameters, and AddParents adds two parents over template node 11 for the placeholder and delete
 * tests. The last two tests cover DBA on a closed connection and on rolled-back or refused saves.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure;
using StructureEnums;
using Xunit;
using static Tests.StructureData.TemplateDatabase;

namespace Tests.StructureData
{
    /// <summary>
    /// The JET SQL the repositories write, run through DBI on a template database, and the error
    /// paths of the data layer.
    /// </summary>
    public class DialectTests
    {
        private static OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> Parameters(params object[] nameValuePairs)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // Pairs are read two at a time, name then value, so the array length must be even;
            // every value is bound as OleDbType.Integer.
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                parameters.Add(new OleDatabaseCommandParameter((string)nameValuePairs[i], OleDbType.Integer, nameValuePairs[i + 1]));
            }
            return parameters;
        }

        private static DBI.DBI OpenDbi()
        {
            // Each call makes a new database from the template, so tests share no rows.
            var dbi = new DBI.DBI(NewPath());
            dbi.OpenDBConnection();
            return dbi;
        }

        /// <summary>
        /// Nodes 20 (a group) and 21 (a lamp type) over the template's node 11.
        /// </summary>
        private static void AddParents(DBI.DBI dbi)
        {
            dbi.ExecuteDBNonQueryRaw("INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (20, 21, 0)", false);
            dbi.ExecuteDBNonQueryRaw("INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (21, 8, 10)", false);
            // SortNo 0 and 1 fix the order 20 then 21 that ORDER BY l.SortNo returns.
            dbi.ExecuteDBNonQueryRaw("INSERT INTO NodeLink (ParentID, ChildID, SortNo) VALUES (20, 11, 0)", false);
            dbi.ExecuteDBNonQueryRaw("INSERT INTO NodeLink (ParentID, ChildID, SortNo) VALUES (21, 11, 1)", false);
        }

        [Fact]
        public void PlaceholderUsedTwiceBindsOnce()
        {
            var dbi = OpenDbi();
            AddParents(dbi);
            // StructureRepository.GetParentNodes: each parameter is given once and used twice.
            const string sql = "SELECT l.ParentID, l.ChildID, n.NodeTypeID, n.NodeSubTypeID FROM NodeLink as l INNER JOIN Node as n ON l.ParentID = n.ID WHERE l.ChildID = [id:] AND " +
                "\t([nodeType:] < 0 OR n.NodeTypeID = [nodeType:]) AND " +
                "\t([nodeSubType:] < 0 OR n.NodeSubTypeID = [nodeSubType:]) AND " +
                "   l.ParentID > 10 ORDER BY l.SortNo;";

            // Passing -1 switches a type filter off through its '< 0 OR' form.
            Func<int, int, int[]> parents = (type, subType) => dbi.ExecuteDBQuery(sql, Parameters("id", 11, "nodeType", type, "nodeSubType", subType), false)
                .Rows.Cast<DataRow>().Select(row => (int)row["ParentID"]).ToArray();
            // Node 20 has type 21 and subtype 0, node 21 type 8 and subtype 10: no filter gives
            // both, type 8 or subtype 10 gives only 21, and type 21 with subtype 10 matches
            // neither.
            Assert.Equal(new[] { 20, 21 }, parents(-1, -1));
            Assert.Equal(new[] { 21 }, parents(8, -1));
            Assert.Equal(new[] { 21 }, parents(-1, 10));
            Assert.Empty(parents(21, 10));
            // The spellings of a name are one name; [NodeID] names no column, so JET takes it as
            // the parameter too (ArticleRepository.UpdateArticleLastModified writes [ArticleID]).
            Assert.Equal(1, dbi.ExecuteDBQuery("SELECT ID FROM Node WHERE ID=[NodeID:] OR ID=[NodeID]", Parameters("[NodeID:]", 20), false).Rows.Count);
            Assert.Equal(1, dbi.ExecuteDBQuery("SELECT ID FROM Node WHERE ID=[NodeID:]", Parameters("NodeID:", 20), false).Rows.Count);
            dbi.CloseDBConnection();
        }

        [Fact]
        public void TopLimitsTheRows()
        {
            var dbi = OpenDbi();
            // Template node ids start at 0, so TOP 3 under ORDER BY ID yields 0, 1, 2.
            Assert.Equal(new[] { 0, 1, 2 }, dbi.ExecuteDBQueryRaw("SELECT TOP 3 ID FROM Node ORDER BY ID", false).Rows.Cast<DataRow>().Select(row => (int)row[0]));
            // DISTINCT before TOP and bracketed names are accepted; the template's node 1 is
            // labelled Assigned.
            var distinct = dbi.ExecuteDBQueryRaw("SELECT DISTINCT TOP 50 [ID], [Label] FROM [Node] WHERE [ID] = 1", false);
            Assert.Equal("Assigned", distinct.Rows.Cast<DataRow>().Single()["Label"]);
            dbi.CloseDBConnection();
        }

        [Fact]
        public void DeleteWithJoinAndStarForms()
        {
            var dbi = OpenDbi();
            AddParents(dbi);
            dbi.ExecuteDBNonQueryRaw("INSERT INTO NodeLink (ParentID, ChildID, SortNo) VALUES (20, 17, 0)", false);
            // StructureRepository.DeleteNodeLinkByChildNodeType: only the link to the child of type 23 under 20 goes.
            const string sql = "DELETE NodeLink.*\r\n" +
                "            FROM (Node AS ParentNode INNER JOIN NodeLink ON ParentNode.ID = NodeLink.ParentID) INNER JOIN Node AS ChildNode ON NodeLink.ChildID = ChildNode.ID\r\n" +
                "            WHERE ChildNode.NodeTypeID=[NodeTypeID:] AND ChildNode.NodeSubTypeID=[NodeSubTypeID:] AND ParentNode.ID=[ParentNodeID:]";
            dbi.ExecuteDBNonQuery(sql, Parameters("NodeTypeID", 23, "NodeSubTypeID", 0, "ParentNodeID", 20), false);
            // COUNT(*) comes back as int, which the cast relies on.
            Func<int, int> children = parent => (int)dbi.ExecuteDBQuery("SELECT COUNT(*) FROM NodeLink WHERE ParentID=[ParentID:]", Parameters("ParentID", parent), false).Rows[0][0];
            // Parent 20 ends with no links while 21 keeps its link to the same child 11, so
            // ParentNode.ID limited the delete; node 9's two template links are untouched.
            Assert.Equal(0, children(20));
            Assert.Equal(1, children(21));
            Assert.Equal(2, children(9));

            dbi.ExecuteDBNonQuery("DELETE * FROM NodeLink WHERE ParentID=[ParentID:]", Parameters("ParentID", 9), false);
            Assert.Equal(0, children(9));
            // DISTINCTROW with no WHERE removes every remaining link, 21's included.
            dbi.ExecuteDBNonQueryRaw("DELETE DISTINCTROW NodeLink.* FROM NodeLink", false);
            Assert.Equal(0, children(21));
            dbi.CloseDBConnection();
        }

        [Fact]
        public void IdentityGivesTheNewAutoNumber()
        {
            var access = new OleDatabaseAccess(NewPath(), string.Empty);
            access.OpenDBConnection();
            // LumsearchAttributeDataAccess.CreateTemplate: insert, then read @@IDENTITY in the transaction.
            access.BeginTransaction();
            access.ExecuteDBNonQuery("INSERT INTO LS_AttributeTemplate (Name) values ('');", null, true);
            // @@IDENTITY is read on the same connection and inside the same transaction as the
            // insert, so it gives that insert's autonumber.
            int first = (int)access.ExecuteDBQuery("SELECT @@IDENTITY;", null, true).Rows[0][0];
            access.ExecuteDBNonQuery("INSERT INTO LS_AttributeTemplate (Name) values ('');", null, true);
            int second = (int)access.ExecuteDBQuery("SELECT @@IDENTITY;", null, true).Rows[0][0];
            access.EndTransaction();

            // Two inserts in a row give consecutive numbers, and the later one is the largest
            // TemplateId.
            Assert.Equal(first + 1, second);
            Assert.Equal(second, access.ExecuteScalarDBQuery("SELECT MAX(TemplateId) FROM LS_AttributeTemplate", null, false));
            access.CloseDBConnection();
        }

        [Fact]
        public void ResultsAreTypedAsJetGivesThem()
        {
            var dbi = OpenDbi();
            var count = dbi.ExecuteDBQueryRaw("SELECT COUNT(*) AS NodeCount FROM Node", false);
            // Counts and ids come back as int in both the value and the column's DataType, so
            // callers can cast with (int) directly.
            Assert.IsType<int>(count.Rows[0][0]);
            Assert.Equal(typeof(int), count.Columns[0].DataType);
            var nodes = dbi.ExecuteDBQueryRaw("SELECT ID, NodeTypeID, Label FROM Node WHERE ID = 9", false);
            Assert.IsType<int>(nodes.Rows[0]["ID"]);
            Assert.IsType<int>(nodes.Rows[0]["NodeTypeID"]);
            Assert.Equal("Root", nodes.Rows[0]["Label"]);
            Assert.IsType<int>(dbi.ExecuteDBQueryRaw("SELECT MAX(ID) FROM Node", false).Rows[0][0]);
            dbi.CloseDBConnection();
        }

        [Fact]
        public void ClosedDatabaseIsRefused()
        {
            var dba = NewDba();
            // A new DBA starts closed, and calls on it throw DatabaseIsClosedExeption.
            Assert.Equal(ConnectionState.Closed, dba.State);
            Assert.Throws<DatabaseIsClosedExeption>(() => dba.GetLuminaireTable());
            Assert.Throws<DatabaseIsClosedExeption>(() => dba.ExecuteDBQuery("SELECT ID FROM Node"));
            dba.OpenDBConnection();
            // After an open and close, calls are refused again.
            dba.CloseDBConnection();
            Assert.Throws<DatabaseIsClosedExeption>(() => dba.GetDatabaseStatus("DBStructure", false));
        }

        [Fact]
        public void RolledBackTransactionLeavesNoRows()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                Func<int> nodes = () => (int)dba.ExecuteDBQuery("SELECT COUNT(*) FROM Node").Rows[0][0];
                int before = nodes();

                dba.BeginTransaction();
                // Both saves run in the transaction; SaveFile adds a Node row too, so the count
                // rises by two.
                dba.CreateNewNode((int)NodeTypes.Group, 0, "rolled back", true);
                dba.SaveFile(new Structure.File(new byte[] { 1, 2 }) { FileName = "a.bin" }, true);
                Assert.Equal(before + 2, nodes());
                dba.RollBackTransaction();
                Assert.Equal(before, nodes());
                // Rollback removes the file content as well as both nodes.
                Assert.Equal(0, (int)dba.ExecuteDBQuery("SELECT COUNT(*) FROM FileContent").Rows[0][0]);

                // A lamp whose lamp type does not exist is refused: the save is rolled back and reported.
                DBAEventArgs failure = null;
                dba.OperationFailed += (sender, args) => failure = args;
                var lamp = new LampGeometry { LampTypeID = 999, LampData = new LampDataObj { Flux = 100 } };
                lamp.SetName(0, "refused");
                // LampTypeID 999 names no lamp type: SaveLamp returns -1, sets lamp.ID to -1,
                // raises OperationFailed and leaves no node or lamp behind.
                Assert.Equal(-1, dba.SaveLamp(lamp, true));
                Assert.Equal(-1, lamp.ID);
                Assert.NotNull(failure);
                Assert.Equal(before, nodes());
                Assert.Equal(0, dba.GetLampList(0, true, false).Rows.Count);
            }
        }
    }
}
