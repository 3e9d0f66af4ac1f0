/*
 * Supplies no deep-link texts: each call returns a new empty dictionary and ignores the article.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class VoidDeepLinkProvider : IDeepLinkProvider
    {
        public Dictionary<string, string> GetTexts(Article articleReference)
        {
            return new Dictionary<string, string>();
        }
    }
}
