/*
 * Produces random fake applications for an article, each with a random picture from the data
 * folder and a generated title and description for every configured language. The number of items
 * comes from the inclusive Min/MaxItemCount range. All choices draw on the settings' shared
 * generator, so file picks and generated words come from one sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Structure.LUMsearchManufFeatures.Container;
using Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration;
using StructureEnums;
using Application = Structure.LUMsearchManufFeatures.Container.Application;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    [Serializable]
    public class MockUpApplicationImageProvider : IApplicationImageProvider
    {
        private readonly ApplicationImageMockupSettings _settings = new ApplicationImageMockupSettings();

        public MockUpApplicationImageProvider(ApplicationImageMockupSettings settings)
        {
            _settings = settings;
        }

        public List<Application> GetApplications(Article articleReference)
        {
            var applications = new List<Application>();

            var randomGenerator = _settings.RandomGenerator;

            var pathToFiles = Directory.GetFiles(_settings.GetPathToDataFolder(), "*.*", SearchOption.TopDirectoryOnly);
            int fileCount = pathToFiles.Length;

            // The +1 makes MaxItemCount inclusive: 0 and 2 give 0, 1 or 2 applications.
            int desiredItemCount = randomGenerator.Next(_settings.MinItemCount, _settings.MaxItemCount + 1);
            for (int i = 0; i < desiredItemCount; i++)
            {
                // The same file may serve several applications. An empty folder with a positive
                // count makes this index throw.
                int randomImageIndex = randomGenerator.Next(fileCount);
                string pathToFile = pathToFiles[randomImageIndex];

                File file = GetFileObject(pathToFile);
                // A new text generator is created for each application, but it wraps the same
                // Random, so it continues the shared sequence rather than restarting it.
                var textGenerator = new RandomTextGenerator(randomGenerator);

                var newItem = new Application();

                var names = new Dictionary<string, string>();
                var descriptions = new Dictionary<string, string>();
                // Names and descriptions are keyed by language code. A code listed twice in the
                // settings would make Dictionary.Add throw.
                foreach (string languageCode in _settings.LanguageCodes)
                {
                    // Title length follows Min/MaxTitleWords and passes 0 for the two trailing
                    // arguments, while descriptions pass 25 and 20.
                    string title = textGenerator.GenerateText(
                        _settings.MinTitleWords,
                        _settings.MaxTitleWords,
                        0, 0);

                    names.Add(languageCode, title);

                    string description = textGenerator.GenerateText(
                        _settings.MinDescriptionWords,
                        _settings.MaxDescriptionWords,
                        25, 20);

                    descriptions.Add(languageCode, description);
                }

                newItem.Name = names;
                newItem.Description = descriptions;
                newItem.Image = file;

                applications.Add(newItem);
            }

                return applications;
        }

        private  File GetFileObject(string pathToFile)
        {
            var file = new File(pathToFile)
            {
                BinaryContent = System.IO.File.ReadAllBytes(pathToFile),
                FileCategory = (int)FileCategory.Picture
            };
            return file;
        }
    }
}
