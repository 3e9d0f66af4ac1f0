/*
 * Hands out providers that return no data for any article, through the same factory interface as
 * the real-data and mock factories. Each call creates a new provider whose methods return only new
 * empty collections.
 */
using System;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class VoidFeatureDataProviderFactory : IFeatureDataProviderFactory
    {
        public IPdfProvider GetAdditionalPdfProvider()
        {
            return new VoidPdfProvider();
        }

        public IApplicationImageProvider GetApplicationImageProvider()
        {
            return new VoidApplicationImageProvider();
        }

        public IPhotometricFilesProvider GetPhotometricFilesProvider()
        {
            return new VoidPhotometricFilesProvider();
        }

        public ISketchImageProvider GetSketchImageProvider()
        {
            return new VoidSketchImageProvider();
        }

        public IDeepLinkProvider GetDeepLingProvider()
        {
            return new VoidDeepLinkProvider();
        }

        public IAdditionalProductImageProvider GetAdditionalProductImagesProvider()
        {
            return new VoidAdditionalProductImageProvider();
        }
    }
}
