/*
 * Exports photometry files for catalogue articles through PhotometryExporter and checks the
 * written LDT and IES files value by value. Each test gets its own catalogue database: xUnit
 * builds a new class instance per test, and the constructor runs the CatalogueExample program to
 * create it and then maps each internal identifier to its article node id. Tests that change the
 * data do so with SQL through Query before exporting. Expected file names come from FileName,
 * which reads the article back from the same database. MultipleUseLine picks the IES line after
 * TILT, which holds the lamp count, lumens, units and surface sizes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Dial.Data.OleDatabases;
using PhotometryExport;
using Structure;
using StructureFile = Structure.File;
using Xunit;

namespace Tests.PhotometryExport
{
    /// <summary>
    /// The export jobs on a catalogue database made by the 005 example: DL-100 and PL-300 carry the
    /// example LDT, DL-200 the example IES, each with one light-emitting object and one lamp.
    /// </summary>
    [Collection("PhotometryExport")]
    public class PhotometryExportDatabaseTests
    {
        /// <summary>
        /// Passed to every export in this class; the LDT first line and the IES [MANUFAC] keyword
        /// are expected to carry exactly this text.
        /// </summary>
        private const string Manufacturer = "Example Lighting";

        private readonly string _database;
        /// <summary>
        /// Maps an internal identifier such as "DL-100" to its ArticleNodeID and is filled once per
        /// test by the constructor. Ids and FileName throw KeyNotFoundException for a number the
        /// example catalogue does not hold.
        /// </summary>
        private readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public PhotometryExportDatabaseTests()
        {
            _database = Path.Combine(PhotometryFileTests.NewFolder(), "Catalogue.dxb");
            // The entry point is static, so the invoke target is null. The single element of the
            // object array is the string array the program receives as its arguments, here only
            // the database path.
            Assembly.Load("CatalogueExample").EntryPoint.Invoke(null, new object[] { new[] { _database } });
            // Reads every luminaire row once. A later row with the same identifier would overwrite
            // the earlier id in the map rather than throw.
            foreach (DataRow row in Query(dba => dba.GetLuminaireTable()).Rows)
            {
                _ids[(string)row["InternalIdentifier"]] = (int)row["ArticleNodeID"];
            }
        }

        /// <summary>
        /// Opens a fresh connection for each call and closes it in finally. A throwing query or a
        /// failing assertion inside work therefore still releases the database before the exporter
        /// or the next query opens it.
        /// </summary>
        private T Query<T>(Func<DBA, T> work)
        {
            var dba = new DBA(_database);
            dba.OpenDBConnection();
            try
            {
                return work(dba);
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        private List<int> Ids(params string[] numbers)
        {
            // Keeps the order of the numbers given. ExportedPhotometries is compared against that
            // order in the assertions.
            return numbers.Select(number => _ids[number]).ToList();
        }

        /// <summary>The code's name: internal identifier, dash, id of the LEO's surface.</summary>
        private string FileName(string number)
        {
            var article = Query(dba => dba.GetLuminaireUsingFileCache(_ids[number], 0));
            // The two Single calls throw unless the article has exactly one data item with exactly
            // one light-emitting object, as each example article has. The name is the number, a
            // dash and that object's surface ID.
            return number + "-" + ULDEngine.GetDataItems(article).Single().LEOList.Single().LightEmittingSurface.ID;
        }

        private static string[] MultipleUseLine(string[] iesLines)
        {
            // If no line starts with TILT, FindIndex gives -1 and the first line of the file is
            // split instead.
            var tilt = Array.FindIndex(iesLines, line => line.StartsWith("TILT"));
            // Splits on single spaces. In the LM-63 layout, index 0 is the lamp count, 1 the
            // lumens per lamp, 6 the units type, and 7 and 8 the width and length of the luminous
            // opening.
            return iesLines[tilt + 1].Split(' ');
        }

        /// <summary>Replaces Sample.ies, DL-200's photometry, with its checksum, as contents are cached by checksum.</summary>
        private void ReplaceTheIesSource(StructureFile source)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("Content", OleDbType.Binary, source.BinaryContent),
                new OleDatabaseCommandParameter("CheckSum", OleDbType.VarChar, source.Checksum)
            };
            // Both the bytes and the checksum are replaced in every FileContent row that a file
            // labelled 'Sample.ies' points to, so each article using that file exports from the
            // new bytes.
            Query(dba => dba.ExecuteDBNonQuery("UPDATE FileContent SET BinaryContent = [Content:], CheckSum = [CheckSum:] WHERE ID IN (SELECT FileContentID FROM FileName WHERE Label = 'Sample.ies')", parameters));
        }

        [Fact]
        public void ExportAsLdtWritesOneFilePerArticleWithItsData()
        {
            var folder = PhotometryFileTests.NewFolder();
            var exporter = new PhotometryExporter(_database);

            // The return value is the number of files written, one per article id here.
            Assert.Equal(3, exporter.ExportPhotometries(Ids("DL-100", "DL-200", "PL-300"), 0, folder, Manufacturer, PhotometryType.LDT, rotateIES: false));

            Assert.Empty(exporter.Errors);
            // Names carry no extension and follow the order of the ids passed in.
            Assert.Equal(new[] { FileName("DL-100"), FileName("DL-200"), FileName("PL-300") }, exporter.ExportedPhotometries);
            Assert.Equal(3, Directory.GetFiles(folder).Length);
            // DL-200's IES intensities (cd at 2000 lm) in cd/klm, after 42 header lines, one C angle and seven gamma angles.
            Assert.Equal(new[] { "255", "246", "221", "180", "128", "66", "0" }, System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-200") + ".ldt")).Skip(50).Take(7));
            var panel = System.IO.File.ReadAllLines(Path.Combine(folder, FileName("PL-300") + ".ldt"));
            // In the LDT layout, index 0 holds the manufacturer, and indices 8, 9 and 10 hold the
            // luminaire name, its number and the file name.
            Assert.Equal(Manufacturer, panel[0]);
            Assert.Equal("Panel PL-300", panel[8]);
            Assert.Equal("PL-300", panel[9]);
            Assert.Equal(FileName("PL-300") + ".ldt", panel[10]);
            // Case 200 × 200 × 100 mm, light-emitting surface 150 × 150 mm, as stored.
            Assert.Equal(new[] { "200", "200", "100", "150", "150" }, panel.Skip(12).Take(5));
            // From index 25 onwards: one lamp set, one lamp, the lamp type, a total flux of 3500
            // lm, the colour, a rendering index of 80 and 35 W. These are the values of the lamp
            // stored for PL-300.
            Assert.Equal(new[] { "1", "1", "LED 35W", "3500", "3000K", "80", "35" }, panel.Skip(25).Take(7));
            // Index 11 is not the source file's own text; it holds the modification note the
            // exporter writes.
            Assert.Contains("This file has been modified", panel[11]);
        }

        [Fact]
        public void ExportAsIesWritesEveryArticleWithItsData()
        {
            var folder = PhotometryFileTests.NewFolder();
            var exporter = new PhotometryExporter(_database);

            // The same three articles, this time all written as IES. DL-200's source is already
            // IES, while the other two are converted from LDT.
            Assert.Equal(3, exporter.ExportPhotometries(Ids("DL-100", "DL-200", "PL-300"), 0, folder, Manufacturer, PhotometryType.IES, rotateIES: false));

            Assert.Empty(exporter.Errors);
            Assert.Equal(3, Directory.GetFiles(folder, "*.ies").Length);
            // The IES source names another article; the export writes DL-200's own data.
            var fromIes = System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-200") + ".ies"));
            // The first line is the LM-63-2002 format keyword.
            Assert.Equal("IESNA:LM-63-2002", fromIes[0]);
            Assert.Contains("[MANUFAC] " + Manufacturer, fromIes);
            Assert.Contains("[LUMCAT] DL-200", fromIes);
            Assert.Contains("[LUMINAIRE] Downlight DL-200", fromIes);
            Assert.Contains("[LAMP] LED 20W 2000lm", fromIes);
            // The keywords come from the database article, not from the source file, so the other
            // article's number must not leak in.
            Assert.DoesNotContain("[LUMCAT] DL-100", fromIes);
            // Converted from LDT: lamps, lumens per lamp, units in metres, 0.15 × 0.15 m surface; 20 W.
            var fromLdt = System.IO.File.ReadAllLines(Path.Combine(folder, FileName("PL-300") + ".ies"));
            Assert.Contains("[LUMCAT] PL-300", fromLdt);
            var values = MultipleUseLine(fromLdt);
            // One lamp at 3500 lm each, taken from the article's lamp rather than from the LDT's
            // own total.
            Assert.Equal(new[] { "1", "3500" }, values.Take(2));
            // Units type 2 means the sizes are in metres, so the stored 150 mm surface is written
            // as 0.15.
            Assert.Equal(new[] { "2", "0.15", "0.15" }, values.Skip(6).Take(3));
            // The line after the multiple-use line holds the ballast factor, a reserved value and
            // the input watts. The third value, index 2, is the 35 W.
            Assert.Equal("35", fromLdt[Array.FindIndex(fromLdt, line => line.StartsWith("TILT")) + 2].Split(' ')[2]);
        }

        [Fact]
        public void IesWithOneValuePerLineGetsTheLampDataOnItsLines()
        {
            // Sample.ies is split on CRLF, so each header line and the two lamp lines after
            // TILT=NONE become separate list entries.
            var lines = Encoding.ASCII.GetString(PhotometryFileTests.ReadExample("Sample.ies").BinaryContent).Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
            var tilt = lines.IndexOf("TILT=NONE");
            var values = lines[tilt + 1].Split(' ').Concat(lines[tilt + 2].Split(' ')).ToList();
            // Puts every value of the two lamp lines on a line of its own. The exporter must then
            // take the lamp data value by value rather than line by line.
            lines.RemoveRange(tilt + 1, 2);
            lines.InsertRange(tilt + 1, values);
            ReplaceTheIesSource(new StructureFile(Encoding.ASCII.GetBytes(string.Join("\r\n", lines))));
            var folder = PhotometryFileTests.NewFolder();
            var exporter = new PhotometryExporter(_database);

            Assert.Equal(1, exporter.ExportPhotometries(Ids("DL-200"), 0, folder, Manufacturer, PhotometryType.IES, rotateIES: false));

            Assert.Empty(exporter.Errors);
            var exported = System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-200") + ".ies"));
            // The export keeps one value per line: the lamp count and the 2000 lm come first after
            // TILT=NONE.
            Assert.Equal(new[] { "1", "2000" }, exported.Skip(Array.IndexOf(exported, "TILT=NONE") + 1).Take(2));
            // The first line holds ten values and the second three, so TILT+1 to TILT+10 are the
            // multiple-use values, TILT+11 is the ballast factor and TILT+12 the reserved value.
            // TILT+13 is the input watts, 20.
            Assert.Equal("20", exported[Array.IndexOf(exported, "TILT=NONE") + 13]);
        }

        [Fact]
        public void ExportWithoutConversionKeepsEachFilesFormat()
        {
            var folder = PhotometryFileTests.NewFolder();
            var exporter = new PhotometryExporter(_database);

            // PhotometryType.NONE writes each article's photometry in the format it is stored in,
            // so the extension follows the source.
            Assert.Equal(3, exporter.ExportPhotometries(Ids("DL-100", "DL-200", "PL-300"), 0, folder, Manufacturer, PhotometryType.NONE, rotateIES: false));

            Assert.Empty(exporter.Errors);
            Assert.True(System.IO.File.Exists(Path.Combine(folder, FileName("DL-100") + ".ldt")));
            Assert.True(System.IO.File.Exists(Path.Combine(folder, FileName("DL-200") + ".ies")));
            Assert.True(System.IO.File.Exists(Path.Combine(folder, FileName("PL-300") + ".ldt")));
            // Index 8 of the unconverted LDT still carries the article's name.
            Assert.Equal("Downlight DL-100", System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-100") + ".ldt"))[8]);
        }

        [Fact]
        public void RotationTurnsTheIesSurfaceAndKeepsTheModifiedNote()
        {
            // A 150 × 50 mm light-emitting surface, so that a quarter turn shows.
            Query(dba => dba.ExecuteDBNonQuery("UPDATE Geometry SET SizeY = 0.05 WHERE SizeZ = 0"));
            // Two folders are needed because both exports write the same file name.
            var straight = PhotometryFileTests.NewFolder();
            var turned = PhotometryFileTests.NewFolder();

            new PhotometryExporter(_database).ExportPhotometries(Ids("DL-100"), 0, straight, Manufacturer, PhotometryType.IES, rotateIES: false);
            new PhotometryExporter(_database).ExportPhotometries(Ids("DL-100"), 0, turned, Manufacturer, PhotometryType.IES, rotateIES: true);

            var name = FileName("DL-100") + ".ies";
            var straightLines = System.IO.File.ReadAllLines(Path.Combine(straight, name));
            var turnedLines = System.IO.File.ReadAllLines(Path.Combine(turned, name));
            // Without rotation the width and length are the stored 0.15 and 0.05 m. With rotation
            // they swap, a quarter turn of the surface.
            Assert.Equal(new[] { "0.15", "0.05" }, MultipleUseLine(straightLines).Skip(7).Take(2));
            Assert.Equal(new[] { "0.05", "0.15" }, MultipleUseLine(turnedLines).Skip(7).Take(2));
            // writeModifiedByDial keeps its default (true) when rotateIES is given.
            Assert.Contains(turnedLines, line => line.StartsWith("[OTHER] This file has been modified"));
        }

        [Fact]
        public void RoundSurfaceIsWrittenNegativeInIes()
        {
            // Sets shape id 2 on every geometry whose SizeZ is 0, which includes DL-100's
            // light-emitting surface.
            Query(dba => dba.ExecuteDBNonQuery("UPDATE Geometry SET Shape2DID = 2 WHERE SizeZ = 0"));
            var folder = PhotometryFileTests.NewFolder();

            new PhotometryExporter(_database).ExportPhotometries(Ids("DL-100"), 0, folder, Manufacturer, PhotometryType.IES, rotateIES: false);

            var lines = System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-100") + ".ies"));
            // Both width and length come out as the negative surface size, -0.15.
            Assert.Equal(new[] { "-0.15", "-0.15" }, MultipleUseLine(lines).Skip(7).Take(2));
        }

        [Fact]
        public void AbsoluteLampIsMarkedMinusOneInIesAndLdt()
        {
            // Marks every lamp row as absolute photometry. Both exports then write into one folder
            // and differ only by extension.
            Query(dba => dba.ExecuteDBNonQuery("UPDATE LampData SET IsAbsolutePhotometry = 1"));
            var folder = PhotometryFileTests.NewFolder();

            new PhotometryExporter(_database).ExportPhotometries(Ids("DL-100"), 0, folder, Manufacturer, PhotometryType.IES, rotateIES: false);
            new PhotometryExporter(_database).ExportPhotometries(Ids("DL-100"), 0, folder, Manufacturer, PhotometryType.LDT, rotateIES: false);

            // Index 1 of the multiple-use line, the lumens per lamp, becomes -1.
            Assert.Equal("-1", MultipleUseLine(System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-100") + ".ies")))[1]);
            var ldt = System.IO.File.ReadAllLines(Path.Combine(folder, FileName("DL-100") + ".ldt"));
            // LDT index 25 still holds one lamp set, while the lamp count at index 26 becomes -1.
            Assert.Equal(new[] { "1", "-1" }, ldt.Skip(25).Take(2));
        }

        [Fact]
        public void UnreadablePhotometryEndsInErrorsAndTheOthersAreWritten()
        {
            // Every article using Sample.ies, DL-200 among them, now has bytes that are no
            // photometry.
            ReplaceTheIesSource(new StructureFile(Encoding.ASCII.GetBytes("not a photometry")));
            var folder = PhotometryFileTests.NewFolder();
            var exporter = new PhotometryExporter(_database);

            // The failing article does not stop the others: the count drops from three to two.
            Assert.Equal(2, exporter.ExportPhotometries(Ids("DL-100", "DL-200", "PL-300"), 0, folder, Manufacturer, PhotometryType.IES, rotateIES: false));

            // The error key ends with the target file name of the failed article.
            Assert.Contains(exporter.Errors.Keys, key => key.EndsWith(FileName("DL-200") + ".ies"));
            Assert.Equal(new[] { FileName("DL-100"), FileName("PL-300") }, exporter.ExportedPhotometries);
            // The failed export leaves no file behind in the folder.
            Assert.Equal(2, Directory.GetFiles(folder).Length);
        }
    }
}
