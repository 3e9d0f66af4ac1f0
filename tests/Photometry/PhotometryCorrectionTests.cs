using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Structure;
using Structure.PhotometryCorrection.Implementation;
using StructureEnums;
using Xunit;
using StructurePhotometry = Structure.Photometry;

namespace Tests.Photometry
{
    /// <summary>
    /// Classify photometry as absolute, relative or derated, convert relative photometry to
    /// absolute and correct the I-table, on the example LDT and IES files and variants of them.
    /// The example LDT is relative: 2000 lm lamp, intensities 255 ... 0 cd/klm whose flux integral
    /// gives a light output ratio of 79.685 % (header 79.7); the IES holds the same distribution in cd.
    /// </summary>
    [Collection("ToolSettingsAccess")]
    public class PhotometryCorrectionTests
    {
        private const double SampleLor = 0.79685;

        internal static byte[] Example(string name)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "005_Structure", "example")))
            {
                dir = dir.Parent;
            }
            return System.IO.File.ReadAllBytes(Path.Combine(dir.FullName, "005_Structure", "example", name));
        }

        internal static string[] Lines(byte[] content)
        {
            return Encoding.UTF8.GetString(content).Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
        }

        /// <summary>The example LDT with the given lines (counted from 1) replaced.</summary>
        internal static byte[] LdtWith(params Tuple<int, string>[] changes)
        {
            var lines = Lines(Example("Sample.ldt"));
            foreach (var change in changes)
            {
                lines[change.Item1 - 1] = change.Item2;
            }
            return Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n");
        }

        /// <summary>The example LDT marked absolute (-1 lamps) with its intensities left as they are.</summary>
        internal static byte[] AbsoluteLdtNeedingCorrection()
        {
            return LdtWith(Tuple.Create(27, "-1"), Tuple.Create(23, "100"));
        }

        private static double[] Intensities(byte[] ldt)
        {
            return Lines(ldt).Skip(42 + 1 + 7).Select(line => double.Parse(line, CultureInfo.InvariantCulture)).ToArray();
        }

        private static global::Structure.File StructureFile(byte[] content, string name)
        {
            return new global::Structure.File(content) { FileName = name };
        }

        private static MemoryStream Stream(byte[] content)
        {
            return new MemoryStream(content);
        }

        [Fact]
        public void ClassifyConvertAndCorrectPhotometry()
        {
            ToolSettingsAccess.SetOption("LORtoleranceFactor", "3");
            var modifier = new PhotometryModifier();
            var relative = Example("Sample.ldt");

            // Classify: the relative example is not absolute. GetPhotometryType maps as the code
            // has it: the -1 marker gives RelativelyMeasured, an LOR within the tolerance of 100 %
            // CalculatedByDerating, any other (here 79.7 %) Absolute.
            Assert.False(StructurePhotometry.IsAbsolutePhotometry(relative));
            Assert.False(modifier.IsAbsolutePhotometry(Stream(relative)));
            Assert.Equal(PhotometryMeasurementType.Absolute, StructurePhotometry.GetPhotometryType(relative, "Sample.ldt"));
            Assert.Equal(PhotometryMeasurementType.CalculatedByDerating, StructurePhotometry.GetPhotometryType(LdtWith(Tuple.Create(23, "98.5")), "Derated.ldt"));
            Assert.False(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(Stream(relative)));

            // Convert: the lamp flux becomes the luminaire flux, the lamps -1 and the LOR 100 %;
            // the intensities are rescaled to the new lamp flux.
            byte[] absolute;
            Assert.True(modifier.TryConvertRelativeToAbsolutePhotometry(Stream(relative), out absolute));
            Assert.Equal(absolute, StructurePhotometry.SetAbsoluteLdtIndicator(relative));
            var lines = Lines(absolute);
            Assert.Equal("-1", lines[26]);
            Assert.Equal("100", lines[22]);
            Assert.Equal(2000 * SampleLor, double.Parse(lines[28], CultureInfo.InvariantCulture), 0);
            Assert.Equal(255 / SampleLor, Intensities(absolute)[0], 0);
            Assert.True(StructurePhotometry.IsAbsolutePhotometry(absolute));
            Assert.True(modifier.IsAbsolutePhotometry(Stream(absolute)));
            Assert.Equal(PhotometryMeasurementType.RelativelyMeasured, StructurePhotometry.GetPhotometryType(absolute, "Absolute.ldt"));
            Assert.False(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(Stream(absolute)));

            // Correct: absolute photometry whose intensities integrate to 796.85 lm per 1000 lm
            // lamp flux gets them rescaled to 1000; the call reports true when it corrected, false
            // when there was nothing to correct.
            var uncorrected = StructureFile(AbsoluteLdtNeedingCorrection(), "Absolute.ldt");
            Assert.True(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(uncorrected));
            global::Structure.File corrected;
            Assert.True(modifier.TryCorrectITablesInAbsolutePhotometryFile(uncorrected, out corrected));
            Assert.Equal("Absolute.ldt", corrected.FileName);
            Assert.Equal(255 / SampleLor, Intensities(corrected.BinaryContent)[0], 0);
            Assert.False(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(corrected));
            Assert.Equal(Intensities(absolute), Intensities(corrected.BinaryContent));
            global::Structure.File unchanged;
            Assert.False(modifier.TryCorrectITablesInAbsolutePhotometryFile(corrected, out unchanged));
            Assert.Equal(Intensities(corrected.BinaryContent), Intensities(unchanged.BinaryContent));
        }

        [Fact]
        public void LorToleranceJustRefusesAndJustConverts()
        {
            var modifier = new PhotometryModifier();
            var relative = StructureFile(Example("Sample.ldt"), "Sample.ldt");
            global::Structure.File output;
            byte[] outputBytes;

            // 100 % - 79.685 % = 20.3 percentage points.
            Assert.False(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(relative, out output, 20));
            Assert.Equal("1", Lines(output.BinaryContent)[26]);
            Assert.True(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(relative, out output, 21));
            Assert.Equal("-1", Lines(output.BinaryContent)[26]);
            Assert.False(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(Stream(relative.BinaryContent), out outputBytes, 20));
            Assert.Equal("1", Lines(outputBytes)[26]);
            Assert.True(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(Stream(relative.BinaryContent), out outputBytes, 21));
            Assert.Equal("-1", Lines(outputBytes)[26]);

            // An LOR above 100 % (here 103.6 %) converts with any tolerance from a stream, but a
            // tolerance of 0 or less is refused for a file before it is read.
            var overFull = LdtWith(Enumerable.Range(0, 7).Select(i => Tuple.Create(51 + i, (Intensities(relative.BinaryContent)[i] * 1.3).ToString(CultureInfo.InvariantCulture))).ToArray());
            Assert.True(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(Stream(overFull), out outputBytes, 0));
            Assert.Equal("-1", Lines(outputBytes)[26]);
            Assert.False(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(StructureFile(overFull, "Over.ldt"), out output, 0));
            Assert.Null(output);
            Assert.True(modifier.TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(StructureFile(overFull, "Over.ldt"), out output, 1));
        }

        [Fact]
        public void ClassificationToleranceBoundsOfTheHeaderLor()
        {
            ToolSettingsAccess.SetOption("LORtoleranceFactor", "3");
            Func<string, PhotometryMeasurementType> type = lor => StructurePhotometry.GetPhotometryType(LdtWith(Tuple.Create(23, lor)), "Lor.ldt");

            Assert.Equal(PhotometryMeasurementType.CalculatedByDerating, type("97"));
            Assert.Equal(PhotometryMeasurementType.Absolute, type("96.9"));
            Assert.Equal(PhotometryMeasurementType.CalculatedByDerating, type("103"));
            Assert.Equal(PhotometryMeasurementType.Absolute, type("103.1"));
        }

        [Fact]
        public void IesStaysIesWhenConverted()
        {
            var ies = Example("Sample.ies");
            var converted = StructurePhotometry.SetAbsoluteIesIndicator(ies);

            var lines = Lines(converted);
            Assert.Equal("IESNA:LM-63-2002", lines[0]);
            Assert.Contains("TILT=NONE", lines);
            var values = lines[Array.IndexOf(lines, "TILT=NONE") + 1].Split(' ');
            Assert.Equal("1", values[0]);
            Assert.Equal("-1", values[1]);
            // IES intensities are candelas: the absolute marker leaves them as they are.
            Assert.Equal("510 492 442 360 256 132 0", lines.Last());
            Assert.True(new PhotometryModifier().IsAbsolutePhotometry(Stream(converted)));
            Assert.Equal(PhotometryMeasurementType.RelativelyMeasured, StructurePhotometry.GetPhotometryType(converted, "Sample.ies"));

            global::Structure.File output;
            Assert.True(new PhotometryModifier().TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(StructureFile(ies, "Sample.ies"), out output, 21));
            Assert.StartsWith("IESNA:LM-63-2002", Encoding.UTF8.GetString(output.BinaryContent));
            Assert.Equal("Sample.ies", output.FileName);
        }
    }
}
