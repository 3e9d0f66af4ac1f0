/*
 * Supplies additional PDF entries for an article as a feature data provider.
 */
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IPdfProvider : IFeatureDataProvider
    {
        List<AdditionalPDF> GetPdfs(Article articleReference);
    }
}
