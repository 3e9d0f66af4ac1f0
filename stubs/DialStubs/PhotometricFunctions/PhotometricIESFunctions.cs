// Stands for the maker's IES line helpers (PhotometricFunctions): they find the data after the TILT
// line of IES text lines - the 13 numbers of lamps, lumens, multiplier, angles, units, sizes, ballast
// and watts - and the candela values that follow the angles.
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.Core;

namespace PhotometricFunctions
{
    public class PhotometricIESFunctions
    {
        public double GetLampLumen(List<string> lines)
        {
            return LightDistribution.Number(Values(lines, 13)[1]);
        }

        public int GetNumberOfLamps(List<string> lines)
        {
            return (int)LightDistribution.Number(Values(lines, 13)[0]);
        }

        /// <summary>The 13 numbers after the tilt data; only the first when the file writes one number per line.</summary>
        public void GetMultipleUseLine(List<string> lines, out string[] multipleUseLine)
        {
            var first = Split(lines[DataStart(lines)]);
            multipleUseLine = first.Length == 1 ? first : Values(lines, 13);
        }

        /// <summary>Removes the first line after the tilt data.</summary>
        public void RemoveMultipleUseLine(ref List<string> lines)
        {
            lines.RemoveAt(DataStart(lines));
        }

        /// <summary>The index of the line where the candela values begin.</summary>
        public int GetValuesStartIndex(List<string> lines)
        {
            var header = Values(lines, 13);
            int needed = 13 + (int)LightDistribution.Number(header[3]) + (int)LightDistribution.Number(header[4]), index = DataStart(lines), count = 0;
            while (count < needed)
            {
                count += Split(lines[index++]).Length;
            }
            return index;
        }

        /// <summary>The candela values, one entry per horizontal angle; null when the table cannot be read.</summary>
        public void CreateDictonairyOfValues(List<string> lines, out Dictionary<int, List<string>> values)
        {
            values = null;
            try
            {
                var header = Values(lines, 13);
                int vertical = (int)LightDistribution.Number(header[3]), horizontal = (int)LightDistribution.Number(header[4]);
                var tokens = lines.Skip(GetValuesStartIndex(lines)).SelectMany(Split).ToList();
                if (tokens.Count >= vertical * horizontal)
                {
                    values = Enumerable.Range(0, horizontal).ToDictionary(row => row, row => tokens.Skip(row * vertical).Take(vertical).ToList());
                }
            }
            catch (Exception)
            {
                values = null;
            }
        }

        private static string[] Split(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The first non-empty line after the TILT line, or after its four tilt-data lines for TILT=INCLUDE.</summary>
        private static int DataStart(List<string> lines)
        {
            var tilt = lines.FindIndex(line => line.TrimStart().StartsWith("TILT", StringComparison.OrdinalIgnoreCase));
            var index = tilt + (lines[tilt].Trim().EndsWith("INCLUDE", StringComparison.OrdinalIgnoreCase) ? 5 : 1);
            while (Split(lines[index]).Length == 0)
            {
                index++;
            }
            return index;
        }

        private static string[] Values(List<string> lines, int count)
        {
            return lines.Skip(DataStart(lines)).SelectMany(Split).Take(count).ToArray();
        }
    }
}
