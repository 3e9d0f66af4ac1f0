/*
 * Supplies providers that read feature data directly from the article. Each call returns a new
 * provider that takes no settings or shared state.
 */
using System;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataFeatureDataProviderFactory : IFeatureDataProviderFactory
    {
        public IPdfProvider GetAdditionalPdfProvider()
        {
            return new RealDataPdfProvider();
        }

        public IApplicationImageProvider GetApplicationImageProvider()
        {
            return new RealDataApplicationImageProvider();
        }

        public IPhotometricFilesProvider GetPhotometricFilesProvider()
        {
            // This provider gathers IES files from the article and its nested geometry structures.
            return new RealDataPhotometricFilesProvider();
        }

        public ISketchImageProvider GetSketchImageProvider()
        {
            return new RealDataSketchImageProvider();
        }

        public IDeepLinkProvider GetDeepLingProvider()
        {
            return new RealDataDeepLinkProvider();
        }

        public IAdditionalProductImageProvider GetAdditionalProductImagesProvider()
        {
            return new RealDataAdditionalProductImageProvider();
        }
    }
}
