/*
 * Builds export file paths whose names depend on the manufacturer; both public methods keep the
 * folder and extension of the target path and replace only the file name. One name joins
 * manufacturer and article number, the other an eight-character article part and the first lamp's
 * name.
 */
using Structure;
using System.Collections.Generic;
using System.IO;

namespace PhotometryExport
{
    public class ManufDependentTools
    {
        public string GenerateDormetraFileNameInPath(string targetPath, string artNo, string manuName)
        {
            var extension = Path.GetExtension(targetPath);
            var folder = Path.GetDirectoryName(targetPath);

            // The parts are joined with a literal backslash rather than Path.Combine.
            return folder + "\\" + manuName + "_" + artNo + extension;
        }

        public string GenerateEvrivioFileNameInPath(string targetPath, List<LampData> lamps, string artNo)
        {
            var artNoPart = GetEvrivioArticleNumberPart(artNo);
            var namePart = GetEvrivioLampNamePart(lamps);

            var extension = Path.GetExtension(targetPath);
            var folder = Path.GetDirectoryName(targetPath);

            // Example: target C:\out\x.ldt, article "AB12" and no lamps give C:\out\0000AB12_.ldt.
            return folder + "\\" + artNoPart + "_" + namePart + extension;
        }

        private string GetEvrivioLampNamePart(List<LampData> lamps)
        {
            if (lamps == null || lamps.Count <= 0)
            {
                return "";
            }

            // Only the first lamp in the list is used.
            return lamps[0].Lamp.GetName(0);
        }

        private string GetEvrivioArticleNumberPart(string artName)
        {
            var result = string.Empty;

            if (string.IsNullOrEmpty(artName))
            {
                // A null or empty article number becomes eight zeros.
                result = "00000000";
            }
            else
            {
                var count = 0;
                // Keeps at most the first eight characters, so "ABCDEFGHIJ" becomes "ABCDEFGH".
                foreach (var curChar in artName)
                {
                    if (count == 8)
                    {
                        break;
                    }

                    result += curChar;
                    count++;
                }

                // add missing 0s at the start
                if (result.Length < 8)
                {
                    var zeroString = string.Empty;

                    // Adds one zero per missing character: a length of 4 gives four zeros.
                    for (var i = result.Length; i <= 7; i++)
                    {
                        zeroString += "0";
                    }

                    result = zeroString + result;
                }
            }

            return result;
        }
    }
}
