/*
 * Picks a random number of photometric files from the top level of the configured data folder and
 * returns each one with its bytes read in. Only names ending in .ldt or .ies, in any case, are
 * candidates, and the same path can be drawn more than once. The article argument is not read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    /// <summary>
    /// Test provider returning random LDT and IES files from the settings' data folder.
    /// </summary>
    [Serializable]
    public class MockUpPhotometricFilesProvider : IPhotometricFilesProvider
    {
        private readonly PhotometricFilesMockupSettings _settings = new PhotometricFilesMockupSettings();

        public MockUpPhotometricFilesProvider(PhotometricFilesMockupSettings settings)
        {
            _settings = settings;
        }

        public List<File> GetFiles(Article articleReference)
        {
            var files = new List<File>();

            var randomGenerator = _settings.RandomGenerator;

            // Only the top directory is listed. The extension test ignores case, so names such as
            // A.LDT and b.Ies both qualify.
            var pathToFiles = Directory.GetFiles(_settings.GetPathToDataFolder(), "*.*", SearchOption.TopDirectoryOnly)
                .Where(path => path.EndsWith(".ldt", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".ies", StringComparison.OrdinalIgnoreCase))
                .ToArray();
            int fileCount = pathToFiles.Length;

            // The upper bound of Next is exclusive, hence the +1: with MinItemCount 1 and
            // MaxItemCount 3 the count is 1, 2 or 3.
            int desiredFileCount = randomGenerator.Next(_settings.MinItemCount, _settings.MaxItemCount + 1);
            for (int i = 0; i < desiredFileCount; i++)
            {
                // Each pick is independent, so one path can be added several times. With no
                // candidate files and a count above zero, Next(0) gives 0 and indexing the empty
                // array throws.
                string pathToFile = pathToFiles[randomGenerator.Next(fileCount)];

                files.Add(new File(pathToFile)
                {
                    BinaryContent = System.IO.File.ReadAllBytes(pathToFile),
                    FileCategory = (int)StructureEnums.FileCategory.OtherFiles
                });
            }

            return files;
        }
    }
}
