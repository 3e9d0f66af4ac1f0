/*
 * Supplies photometric files for an article as a feature data provider.
 */
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IPhotometricFilesProvider : IFeatureDataProvider
    {
        List<File> GetFiles(Article articleReference);
    }
}
