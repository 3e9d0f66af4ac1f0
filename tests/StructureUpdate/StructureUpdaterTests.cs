/*
 * Runs DatabaseStructureUpdater and its fixers against throw-away catalogue databases made from
 * the template. Each test alters a fresh copy with plain SQL, which can set old version markers,
 * drop tables, columns or indexes, or insert faulty rows. It then runs the updater or a single
 * fixer and queries the rows back. Each Run and Query call opens and disposes its own connection.
 * The xUnit collection makes these tests run one after another with the other tests in
 * ToolSettingsAccess, since Helper.LastOpenendWithDmsVersion is static state they can share.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure;
using Structure.FixTools;
using Xunit;

namespace Tests.StructureUpdate
{
    /// <summary>
    /// DatabaseStructureUpdater brings a catalogue database made by the template up to date:
    /// missing tables and columns from the template, the enums, and the fixers its version needs.
    /// The faults below are those the fixers look for; each assertion reads the fixed rows.
    /// </summary>
    [Collection("ToolSettingsAccess")]
    public class StructureUpdaterTests
    {
        internal static string NewDatabase()
        {
            // A new GUID in the file name gives each call its own database under the temp folder,
            // so tests never see each other's rows.
            var path = Path.Combine(Path.GetTempPath(), "structure-update-" + Guid.NewGuid().ToString("N") + ".dxb");
            Helper.CreateNewDatabaseFromTemplate(path, false);
            return path;
        }

        internal static void Run(string path, params string[] statements)
        {
            // Statements run in the given order on one connection, so later statements can rely on
            // rows inserted by earlier ones.
            using (var scope = new DbaConnectionScope(new DBA(path)))
            {
                foreach (var statement in statements)
                {
                    scope.Dba.ExecuteDBNonQuery(statement);
                }
            }
        }

        /// <summary>
        /// The DataTable is returned after the scope is disposed, so callers read rows from memory
        /// and not from an open connection.
        /// </summary>
        internal static DataTable Query(string path, string sql)
        {
            using (var scope = new DbaConnectionScope(new DBA(path)))
            {
                return scope.Dba.ExecuteDBQuery(sql);
            }
        }

        private static byte[] AbsoluteLdt()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output folder through its parents until one of them contains
            // 005_Structure/example.
            while (!Directory.Exists(Path.Combine(dir.FullName, "005_Structure", "example")))
            {
                dir = dir.Parent;
            }
            // A negative number of lamps marks the EULUMDAT file as absolute photometry.
            var lines = System.IO.File.ReadAllLines(Path.Combine(dir.FullName, "005_Structure", "example", "Sample.ldt"));
            // Index 26 is the file's 27th line.
            lines[26] = "-1";
            // The lines are rejoined with CRLF and a trailing CRLF and then encoded as ASCII. The
            // same input always gives the same bytes, so the later NotEqual check compares against
            // an unchanged baseline.
            return System.Text.Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");
        }

        /// <summary>
        /// An article node without update GUID, a lamp with "" in ZVEI, a LUMsearch colour rendering
        /// value (attribute 1293) in MinValue, a country linked under Assigned instead of Pool and
        /// an absolute LDT whose intensities do not add up to the lamp flux.
        /// </summary>
        private static void AddFaults(string path)
        {
            // Node 100 is the article (type 0) and node 700 the country (type 7, subtype 8),
            // linked under parent 1. ZVEI holds two double-quote characters. Node 800 owns a
            // FileName row through a Link with ChildTableNameID 26.
            Run(path,
                "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Label) VALUES (100, 0, 0, 'Spot')",
                "INSERT INTO LampData (ID, Load, Flux, ZVEI, UtilityFrequency) VALUES (1, 10, 1000, '\"\"', '50')",
                "INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, MinValue, MaxValue) VALUES (100, 1293, 90, 95)",
                "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Label) VALUES (700, 7, 8, 'Country')",
                "INSERT INTO NodeLink (ParentID, ChildID, SortNo) VALUES (1, 700, 0)",
                "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Label) VALUES (800, 5, 3, '')",
                "INSERT INTO FileName (ID, Label, FileContentID) VALUES (800, 'Absolute.ldt', 800)",
                "INSERT INTO Link (ParentID, ChildID, ChildTableNameID, SortNo) VALUES (800, 800, 26, 0)");
            using (var scope = new DbaConnectionScope(new DBA(path)))
            {
                // The LDT bytes go in through a LongVarBinary parameter bound to the Content
                // placeholder rather than as SQL text.
                scope.Dba.ExecuteDBNonQuery("INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES (800, [Content:], 'absolute', 0)",
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> { new OleDatabaseCommandParameter("Content", OleDbType.LongVarBinary, AbsoluteLdt()) });
            }
        }

        private static string[] Log(string path)
        {
            // Ordering by ID puts the entries in insertion order, so Last() is the newest one.
            return Query(path, "SELECT Description FROM _Logging ORDER BY ID").Rows.Cast<DataRow>().Select(row => (string)row[0]).ToArray();
        }

        private static object Status(string path, string property)
        {
            // Reads the first row only, so the property must exist in _DatabaseStatus.
            return Query(path, "SELECT [Value] FROM _DatabaseStatus WHERE Property = '" + property + "'").Rows[0][0];
        }

        [Fact]
        public void UpdateDatabaseBringsAnOlderDatabaseUpToDate()
        {
            var path = NewDatabase();
            // Lowering both version markers and removing Spectrum, MaintenanceType and the
            // ArticleNodeID index leaves work for both the structure comparison and the
            // version-gated fixers.
            Run(path,
                "UPDATE _DatabaseStatus SET [Value] = '3.8.0.0' WHERE Property = 'MinRequiredDMTVersion'",
                "UPDATE _DatabaseStatus SET [Value] = '20' WHERE Property = 'IncrementalDatabaseVersion'",
                "DROP TABLE Spectrum",
                "ALTER TABLE LampData DROP COLUMN MaintenanceType",
                "DROP INDEX [LS_AttributeValues.ArticleNodeID]");
            AddFaults(path);

            var updater = new DatabaseStructureUpdater();
            var result = updater.UpdateDatabase(path);

            // The errors are projected to text first, so a failure prints each message and its
            // exception.
            Assert.Empty(updater.GetErrors().Select(error => error.Message + ": " + error.Exception));
            Assert.True(result);
            // The structure from the template, its version and the enums.
            Assert.Equal("21", Status(path, "IncrementalDatabaseVersion"));
            Assert.Equal(0, Query(path, "SELECT COUNT(*) FROM Spectrum").Rows[0][0]);
            Assert.True(Query(path, "SELECT TOP 1 * FROM LampData").Columns.Contains("MaintenanceType"));
            Assert.Equal("Structure", Status(path, "EnumDefinitionFileName"));
            // Distinct is taken because enum members can share a value, and the table has one row
            // per value.
            Assert.Equal(Enum.GetValues(typeof(StructureEnums.NodeTypes)).Cast<int>().Distinct().Count(), Query(path, "SELECT COUNT(*) FROM NodeType").Rows[0][0]);
            Assert.Equal("Geometry", Query(path, "SELECT Label FROM NodeType WHERE ID = 1").Rows[0][0]);
            // The fixed rows.
            Assert.Equal(1, Query(path, "SELECT COUNT(*) FROM InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID WHERE InformationLink.ParentID = 100 AND Information.InformationTypeID = 25").Rows[0][0]);
            Assert.Contains(Log(path), entry => entry.StartsWith("Added missing article update GUIDs."));
            Assert.Equal(string.Empty, Query(path, "SELECT ZVEI FROM LampData WHERE ID = 1").Rows[0][0]);
            var colourRendering = Query(path, "SELECT MinValue, MaxValue, SingleValue FROM LS_AttributeValues WHERE AttributeID = 1293").Rows[0];
            // The LUMsearch value moves from MinValue to SingleValue. MinValue and MaxValue become
            // null, so 95 is dropped.
            Assert.Equal(new object[] { DBNull.Value, DBNull.Value, 90.0 }, colourRendering.ItemArray);
            // The country link moves from parent 1 to parent 3.
            Assert.Equal(3, Query(path, "SELECT ParentID FROM NodeLink WHERE ChildID = 700").Rows[0][0]);
            Assert.Equal(1, Query(path, "SELECT COUNT(*) FROM LS_Attribute WHERE AttributeID = 1300").Rows[0][0]);
            // The LUMsearch tables were made again, attribute templates among them, and the values
            // are indexed by article.
            Assert.Equal(0, Query(path, "SELECT COUNT(*) FROM LS_AttributeTemplate").Rows[0][0]);
            // sqlite_master is queried directly, and exactly one index on LS_AttributeValues is
            // expected after the drop above.
            Assert.Equal(1, Query(path, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'index' AND tbl_name = 'LS_AttributeValues'").Rows[0][0]);
            // The absolute LDT was written again with intensities that match the lamp flux.
            var ldt = (byte[])Query(path, "SELECT FileContent.BinaryContent FROM (Link INNER JOIN FileName ON Link.ChildID = FileName.ID) INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID WHERE Link.ParentID = 800 AND Link.ChildTableNameID = 26").Rows[0][0];
            // The bytes differ from the input, which shows the file was rewritten and not left as
            // it was.
            Assert.NotEqual(AbsoluteLdt(), ldt);
            using (var stream = new MemoryStream(ldt))
            {
                var photometry = new Dial.PhotometrySuite.Import.PhotometryParser(Dial.PhotometrySuite.Import.LorReturnMode.Off).Parse(stream, false);
                // The rewritten photometry is parsed again and checked against the lamp flux with
                // a tolerance of 0.005.
                Assert.False(photometry.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005));
            }
        }

        [Fact]
        public void FixersChangeColumnsInPlaceWhenTheVersionMarkerIsUnchanged()
        {
            // IncrementalDatabaseVersion stays the template's, so no comparison adds the columns:
            // EnergyLabelEnlargeFieldFixer alters a column, UpdateLumsearchTables adds two.
            var path = NewDatabase();
            // The EnergyLabel column is narrowed to TEXT(10) with a value in it, and the two
            // LS_AttributeValues columns are dropped. The fixers then have to restore them without
            // any help from the version comparison.
            Run(path,
                "UPDATE _DatabaseStatus SET [Value] = '3.8.2.0' WHERE Property = 'MinRequiredDMTVersion'",
                "ALTER TABLE LampData ALTER COLUMN EnergyLabel TEXT(10)",
                "INSERT INTO LampData (ID, EnergyLabel) VALUES (1, 'A++')",
                "INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue) VALUES (100, 1293, 80)",
                "ALTER TABLE LS_AttributeValues DROP COLUMN IsDataMined",
                "ALTER TABLE LS_AttributeValues DROP COLUMN DataMinerVersion");

            // This confirms the narrowed column before the update, so the later TEXT(255) check
            // proves the fixer changed it.
            Assert.Contains("EnergyLabel TEXT(10)", (string)Query(path, "SELECT sql FROM sqlite_master WHERE name = 'LampData'").Rows[0][0]);
            var updater = new DatabaseStructureUpdater();
            Assert.True(updater.UpdateDatabase(path));

            Assert.Empty(updater.GetErrors().Select(error => error.Message + ": " + error.Exception));
            // The stored value survives the column being widened.
            Assert.Equal("A++", Query(path, "SELECT EnergyLabel FROM LampData WHERE ID = 1").Rows[0][0]);
            Assert.Contains("EnergyLabel TEXT(255)", (string)Query(path, "SELECT sql FROM sqlite_master WHERE name = 'LampData'").Rows[0][0]);
            // The re-added columns hold null for the existing row, and its SingleValue of 80
            // stays.
            Assert.Equal(new object[] { 80.0, DBNull.Value, DBNull.Value }, Query(path, "SELECT SingleValue, IsDataMined, DataMinerVersion FROM LS_AttributeValues").Rows[0].ItemArray);
        }

        [Fact]
        public void FixersThatAreNotRequiredLeaveTheDatabaseAsItWas()
        {
            // The template's own version: no fixer but the update GUID one is required.
            var path = NewDatabase();
            AddFaults(path);
            var before = Query(path, "SELECT * FROM LampData").Rows[0].ItemArray;

            // Both update entry points are called in turn on the same file; the second one
            // receives a path rather than the DBA.
            var dba = new DBA(path);
            Assert.True(new DatabaseStructureUpdater().UpdateDatabaseIfRequired(dba, false));
#pragma warning disable 618
            // Warning 618 is the obsolete-member warning, switched off only around this call.
            Assert.Equal(DBStructureComparer.CompareResult.Updated, Helper.CheckAndUpdateDBStructure(path));
#pragma warning restore 618

            // The lamp row, the attribute values, the country link and the empty LS_Attribute
            // table all show the faults left in place.
            Assert.Equal(before, Query(path, "SELECT * FROM LampData").Rows[0].ItemArray);
            Assert.Equal(new object[] { 90.0, 95.0, DBNull.Value }, Query(path, "SELECT MinValue, MaxValue, SingleValue FROM LS_AttributeValues WHERE AttributeID = 1293").Rows[0].ItemArray);
            Assert.Equal(1, Query(path, "SELECT ParentID FROM NodeLink WHERE ChildID = 700").Rows[0][0]);
            Assert.Equal(0, Query(path, "SELECT COUNT(*) FROM LS_Attribute").Rows[0][0]);
            // One InformationLink under article 100 shows the update GUID was added, while the
            // other faults stay.
            Assert.Equal(1, Query(path, "SELECT COUNT(*) FROM InformationLink WHERE ParentID = 100").Rows[0][0]);
            // The newest log entry reports no missing GUIDs, since the later run found the one
            // already added.
            Assert.StartsWith("All articles have update GUIDs.", Log(path).Last());
        }

        [Fact]
        public void TemplateCopiesAddOnlyTheRowsTheDatabaseLacks()
        {
            var template = NewDatabase();
            Run(template,
                "INSERT INTO Spectrum (ID, Label, Content, Type) VALUES (1, 'Daylight', '380;0.5', 1)",
                "INSERT INTO Spectrum (ID, Label, Content, Type) VALUES (2, 'Warm white', '380;0.1', 1)");
            var path = NewDatabase();
            Run(path, "INSERT INTO Spectrum (ID, Label, Content, Type) VALUES (1, 'Daylight', 'own', 2)");

            // The fixer is found by name in the assembly that holds DBA and is built with the
            // template path as its only constructor argument.
            var fixer = (IIssueFixer)Activator.CreateInstance(typeof(DBA).Assembly.GetType("Structure.FixTools.MissingSpectrumFixer"), template);
            // This static version is set before UpdateRequired is asked, and it stays set for
            // later tests in the collection.
            Helper.LastOpenendWithDmsVersion = "3.9.0.0";
            Assert.True(fixer.UpdateRequired());
            fixer.FixIssue(path);

            var rows = Query(path, "SELECT ID, Label, Content, Type FROM Spectrum ORDER BY ID").Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)).ToArray();
            // Spectrum ID 1 already exists in the target, so its own Content and Type stay; only
            // ID 2 is copied from the template.
            Assert.Equal(new[] { "1|Daylight|own|2", "2|Warm white|380;0.1|1" }, rows);
        }
    }
}
