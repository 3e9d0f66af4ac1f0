// Stand-in for the maker's zip helper ZipDeCompressor.DeCompressor: writes files into a zip archive
// and unpacks an archive into a directory, handing on to System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ZipDeCompressor
{
    public static class DeCompressor
    {
        /// <summary>
        /// Writes the files into a new zip (an existing one is replaced), each under its file name.
        /// Returns false when the archive could not be written.
        /// </summary>
        public static bool CompressToFile(string zipFileName, List<string> fileNames)
        {
            try
            {
                using (var stream = new FileStream(zipFileName, FileMode.Create))
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (var fileName in fileNames)
                    {
                        archive.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unpacks the zip into the directory, replacing files of the same name. addedFiles holds
        /// the full paths of the unpacked files. Returns false when the zip is missing or unreadable.
        /// </summary>
        public static bool DecompressToDirectory(string zipFileName, string directory, out List<string> addedFiles)
        {
            addedFiles = new List<string>();
            try
            {
                using (var archive = ZipFile.OpenRead(zipFileName))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var path = Path.Combine(directory, entry.FullName);
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }

                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, true);
                        addedFiles.Add(path);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
