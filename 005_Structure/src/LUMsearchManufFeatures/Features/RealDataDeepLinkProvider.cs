/*
 * Returns the article's web-page texts per language. It takes the first language-dependent entry
 * of type WebPage and copies only its translations, leaving out the base content. If no such entry
 * exists, or anything throws, the result is an empty dictionary.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Structure.LUMsearchManufFeatures.Core;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataDeepLinkProvider : IDeepLinkProvider
    {
        public Dictionary<string, string> GetTexts(Article articleReference)
        {
            try
            {
                var languageDepenentInfo =
                    articleReference.LangDepInfos.FirstOrDefault(
                        (info) =>
                        info.InformationTypeID == (int) LangDependInformationType.WebPage);

                var texts = new Dictionary<string, string>();
                if (languageDepenentInfo != null)
                {
                    // Each key is cast to int and written with the invariant culture, so 3 becomes
                    // "3". The ContainsKey guard keeps the first value if two ids produce the same
                    // string.
                    foreach (int languageId in languageDepenentInfo.Translations.Keys)
                    {
                        if (
                            !texts.ContainsKey(
                                languageId.ToString(CultureInfo.InvariantCulture)))
                            {
                                texts.Add(
                                    languageId.ToString(CultureInfo.InvariantCulture),
                                    languageDepenentInfo.Translations[languageId]);
                            }
                    }
                    return texts;
                }
            }
            catch {}
            return new Dictionary<string, string>();
        }
    }
}
