/*
 * Checks the photometry exporter without a database: it tells formats apart by content, and the
 * LDT writer rewrites the header, dimension and lamp lines, computes the light output ratio again
 * and turns the intensity table. Samples come from the 005_Structure/example folder found above
 * the test binaries. Each write goes to a fresh temp folder, so every test can read back
 * 'spot.ldt' without meeting another run's output. WriteLdt fixes every writer argument except
 * source, folder, lamps and rotation, so the expected header values match across the tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PhotometryExport;
using Structure;
using StructureFile = Structure.File;
using Xunit;

namespace Tests.PhotometryExport
{
    /// <summary>
    /// The exporter's file rules that need no database: telling formats apart and rewriting one LDT.
    /// </summary>
    [Collection("PhotometryExport")]
    public class PhotometryFileTests
    {
        internal static readonly string ExampleFolder = FindExampleFolder();

        /// <summary>
        /// Walks up the parent chain from the test binaries' folder until one holds
        /// 005_Structure/example, so the samples are found wherever the build output sits.
        /// </summary>
        internal static string FindExampleFolder()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "005_Structure", "example")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "005_Structure", "example");
        }

        internal static StructureFile ReadExample(string name)
        {
            return new StructureFile(System.IO.File.ReadAllBytes(Path.Combine(ExampleFolder, name))) { FileName = name };
        }

        internal static string NewFolder()
        {
            // A dashless GUID makes the folder unique, so the fixed output name 'spot.ldt' cannot
            // collide between tests.
            var folder = Path.Combine(Path.GetTempPath(), "photometry-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static LampData Lamp(string name, double flux, double load, int noLamps, bool absolute)
        {
            // ColorIndex 90 and colour 4000K reappear in the written lamp block; flux, load and
            // the absolute flag come from the caller.
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = flux, CorrectionFactor = 1, ColorIndex = 90, Power = load, IsAbsolutePhotometry = absolute } };
            lamp.SetName(0, name);
            lamp.SetLampColor(0, "4000K");
            // Equipment carries the lamp count, and the written flux is per set: 3000 x 2 lamps
            // gives 6000 in the rewrite test.
            return new LampData { Lamp = lamp, Equip = new Equipment { NoLamps = noLamps, TotalLoad = load } };
        }

        private static bool WriteLdt(StructureFile f, string folder, List<LampData> lamps, int rotation)
        {
            // The nine numbers come back times 1000 in another order: the dimension lines read
            // 300, 200, 50, 120, 80, 10, 20, 30, 40, so the third to fifth arguments come first,
            // then the first two, then the last four.
            return PhotometryExporter.WritePhotometryToLDT(f, 0.12, 0.08, 0.3, 0.2, 0.05, 0.01, 0.02, 0.03, 0.04,
                "Maker", "Spot 1", "SP-1", "spot", folder, lamps, false, 0, false, false, false, 0, 0, rotation, false, 0, false, false);
        }

        [Fact]
        public void TestPhotometryTellsTheFormatsApart()
        {
            // The text gets no FileName, so each case here is told apart by content alone.
            Func<string, PhotometryType> test = text => PhotometryExporter.TestPhotometry(new StructureFile(Encoding.ASCII.GetBytes(text)));

            Assert.Equal(PhotometryType.LDT, PhotometryExporter.TestPhotometry(ReadExample("Sample.ldt")));
            Assert.Equal(PhotometryType.IES, PhotometryExporter.TestPhotometry(ReadExample("Sample.ies")));
            Assert.Equal(PhotometryType.IES, test("[TEST] 1\n[MANUFAC] M\n[LUMCAT] 1\n[LUMINAIRE] L\nTILT=NONE\n"));
            Assert.Equal(PhotometryType.TM14, test("CIBSE TM14\r\nsomething\r\n"));
            Assert.Equal(PhotometryType.LTLI, test("LTLI 1.0\nx\n"));
            // Plain text and a null file both give NONE rather than an exception.
            Assert.Equal(PhotometryType.NONE, test("just text\nwith\nlines\n"));
            Assert.Equal(PhotometryType.NONE, PhotometryExporter.TestPhotometry(null));
        }

        [Fact]
        public void WritePhotometryToLdtRewritesTheFixedLines()
        {
            var folder = NewFolder();
            Assert.True(WriteLdt(ReadExample("Sample.ldt"), folder, new List<LampData> { Lamp("LED 30W", 3000, 31.5, 2, false) }, 0));

            var lines = System.IO.File.ReadAllLines(Path.Combine(folder, "spot.ldt"));
            Assert.Equal("Maker", lines[0]);
            Assert.Equal("Spot 1", lines[8]);
            Assert.Equal("SP-1", lines[9]);
            Assert.Equal("spot.ldt", lines[10]);
            Assert.Equal(new[] { "300", "200", "50", "120", "80", "10", "20", "30", "40" }, lines.Skip(12).Take(9));
            // One lamp set: the set count 1 is followed by lamp count 2, name, total flux 6000,
            // colour, colour index 90 and load 31.5.
            Assert.Equal("1", lines[25]);
            Assert.Equal(new[] { "2", "LED 30W", "6000", "4000K", "90", "31.5" }, lines.Skip(26).Take(6));
            // The light output ratio is computed again from the intensities.
            var eta = double.Parse(lines[22], CultureInfo.InvariantCulture);
            Assert.InRange(eta, 1, 100);
            // The rest of the file is the source's: ten direct ratios, then angles and intensities.
            var source = Encoding.ASCII.GetString(ReadExample("Sample.ldt").BinaryContent).Replace("\r\n", "\n").Split('\n');
            // CRLF in the source is folded to LF so both sides split alike; from the 33rd line on,
            // the output must match the source line for line.
            Assert.Equal(source.Skip(32), lines.Skip(32));
        }

        [Fact]
        public void AbsolutePhotometryIsMarkedMinusOneInLdt()
        {
            var folder = NewFolder();
            Assert.True(WriteLdt(ReadExample("Sample.ldt"), folder, new List<LampData> { Lamp("LED abs", 2500, 20, 1, true) }, 0));

            var lines = System.IO.File.ReadAllLines(Path.Combine(folder, "spot.ldt"));
            Assert.Equal("1", lines[25]);
            // With absolute photometry the lamp count line holds -1 instead of 1, and the name
            // follows unchanged.
            Assert.Equal("-1", lines[26]);
            Assert.Equal("LED abs", lines[27]);
        }

        [Fact]
        public void WritePhotometryToLdtTurnsTheDistributionForALeoRotation()
        {
            // Four C planes with a different intensity in each; the LEO is turned by 90 degrees.
            var text = string.Join("\r\n", new[]
            {
                "M", "1", "0", "4", "90", "2", "90", "P", "N", "1", "f.ldt", "D",
                "100", "100", "50", "100", "100", "0", "0", "0", "0", "100", "80", "1", "0", "1",
                "1", "LED", "1000", "3000K", "80", "10",
                "0.5", "0.5", "0.5", "0.5", "0.5", "0.5", "0.5", "0.5", "0.5", "0.5",
                "0", "90", "180", "270", "0", "90",
                "100", "0", "200", "0", "300", "0", "400", "0"
            }) + "\r\n";
            var folder = NewFolder();
            Assert.True(WriteLdt(new StructureFile(Encoding.ASCII.GetBytes(text)) { FileName = "f.ldt" }, folder, new List<LampData> { Lamp("LED 10W", 1000, 10, 1, false) }, 90));

            // Blank lines are dropped so the trailing newline does not shift the count; the last
            // eight values are the table, two gamma values for each of the four C planes.
            var lines = System.IO.File.ReadAllLines(Path.Combine(folder, "spot.ldt")).Where(l => l.Trim().Length > 0).ToList();
            var values = lines.Skip(lines.Count - 8).Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToList();
            // Turned left: what was at C0 is now at C90, C270 comes to C0.
            Assert.Equal(new double[] { 400, 0, 100, 0, 200, 0, 300, 0 }, values);
            Assert.Equal("Maker", lines[0]);
            Assert.Equal("SP-1", lines[9]);
        }
    }
}
