/*
 * Supplies deep link texts for an article as string-to-string pairs.
 */
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IDeepLinkProvider : IFeatureDataProvider
    {
        Dictionary<string, string> GetTexts(Article articleReference);
    }
}
