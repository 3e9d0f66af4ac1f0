/*
 * Builds a random list of picture files for an article by sampling the top level of a configured
 * data folder; the article itself is never read. The settings object supplies the folder, the
 * shared random generator and the inclusive item-count range, and each picked path is read into
 * memory and wrapped as a picture File.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    [Serializable]
    public class MockUpAdditionalProductImageProvider : IAdditionalProductImageProvider
    {
        /// <summary>
        /// The constructor replaces this initial object, so the settings passed in decide every
        /// value used.
        /// </summary>
        private readonly AdditionalProductImageMockupSettings _settings = new AdditionalProductImageMockupSettings();

        public MockUpAdditionalProductImageProvider(AdditionalProductImageMockupSettings settings)
        {
            _settings = settings;
        }

        public List<File> GetFiles(Article articleReference)
        {
            var files = new List<File>();

            var randomGenerator = _settings.RandomGenerator;

            var pathToFiles = Directory.GetFiles(_settings.GetPathToDataFolder(), "*.*", SearchOption.TopDirectoryOnly);
            int fileCount = pathToFiles.Length;

            // The upper bound of Next is exclusive, hence the +1: MinItemCount 1 and MaxItemCount
            // 3 give 1, 2 or 3 files.
            int desiredFileCount = randomGenerator.Next(_settings.MinItemCount, _settings.MaxItemCount + 1);
            for (int i = 0; i < desiredFileCount; i++)
            {
                // Picks with replacement, so one file can appear several times. A positive count
                // needs a non-empty folder, since Next(0) returns 0 and indexing an empty array
                // throws.
                int randomImageIndex = randomGenerator.Next(fileCount);
                string pathToFile = pathToFiles[randomImageIndex];

                File file = GetFileObject(pathToFile);
                files.Add(file);
            }

            return files;
        }

        private File GetFileObject(string pathToFile)
        {
            // The whole file is read again on every pick, even when a path repeats.
            var file = new File(pathToFile)
            {
                BinaryContent = System.IO.File.ReadAllBytes(pathToFile),
                FileCategory = (int) StructureEnums.FileCategory.Picture
            };

            return file;
        }
    }
}
