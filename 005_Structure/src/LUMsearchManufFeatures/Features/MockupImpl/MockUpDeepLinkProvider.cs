/*
 * Fakes a deep-link text per language for an article, built from a random host of four dotted
 * numbers followed by the language code as the path; the article is not read.
 */
using System;
using System.Collections.Generic;

using Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    [Serializable]
    public class MockUpDeepLinkProvider : IDeepLinkProvider
    {
        private readonly DeepLinkMockupSettings _settings = new DeepLinkMockupSettings();

        public MockUpDeepLinkProvider(DeepLinkMockupSettings settings)
        {
            _settings = settings;
        }

        public Dictionary<string, string> GetTexts(Article articleReference)
        {
            var texts = new Dictionary<string, string>();

            var generator = _settings.RandomGenerator;

            // Each part is between 0 and 255 and is drawn once before the loop. All languages in
            // one result therefore share one host and differ only in the trailing segment, and the
            // next call draws a new host.
            int partA = generator.Next(256);
            int partB = generator.Next(256);
            int partC = generator.Next(256);
            int partD = generator.Next(256);

            // A language code listed twice would make Add throw.
            foreach (string languageCode in _settings.LanguageCodes)
            {
                string url = string.Format("http://{0}.{1}.{2}.{3}/{4}/", partA, partB, partC, partD, languageCode);
                texts.Add(languageCode, url);
            }
            return texts;
        }
    }
}
