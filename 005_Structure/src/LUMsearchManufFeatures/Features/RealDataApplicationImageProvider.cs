/*
 * Converts the article's application entries into container applications, each carrying a
 * per-language name, a per-language description and the entry's picture. Language texts are
 * flattened into string-keyed dictionaries. An exception from any entry discards the whole result
 * and returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Structure.LUMsearchManufFeatures.Core;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataApplicationImageProvider : IApplicationImageProvider
    {
        public List<Container.Application> GetApplications(Article articleReference)
        {
            try
            {
                var container = new List<Container.Application>();
                foreach (var luMsearchApplication in articleReference.LUMSearchApplications)
                {

                    var nameDictionary = TransformLangDepInfoToDictionary(luMsearchApplication.GetNameLDI());
                    var descrDictionary = TransformLangDepInfoToDictionary(luMsearchApplication.Description);

                    container.Add(new Container.Application
                                      {
                                          Description = descrDictionary,
                                          Name = nameDictionary,
                                          Image = luMsearchApplication.Picture
                                      });
                }
                return container;
            }
            catch (Exception) { }
            return new List<Container.Application>();
        }

        private Dictionary<string, string> TransformLangDepInfoToDictionary(LanguageDependentInformation ldi)
        {
            // The base Content goes under "en" first, and each translation follows under its
            // language id written with the invariant culture, so a numeric id 7 becomes "7". On a
            // key collision the earlier value stays, so "en" is never overwritten.
            var transformedDictionary = new Dictionary<string, string>();

            transformedDictionary.Add("en", ldi.Content);

            foreach (var langId in ldi.Translations.Keys)
            {
                var key = langId.ToString(CultureInfo.InvariantCulture);
                if (!transformedDictionary.ContainsKey(key))
                {
                    transformedDictionary.Add(key, ldi.Translations[langId]);
                }
            }

            return transformedDictionary;
        }
    }
}
