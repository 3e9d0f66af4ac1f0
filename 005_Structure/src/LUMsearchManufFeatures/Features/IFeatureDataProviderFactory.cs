/*
 * Hands out one provider per kind of article feature data: PDFs, application images, photometric
 * files, sketches, deep links and product images.
 */
namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IFeatureDataProviderFactory
    {
        IPdfProvider GetAdditionalPdfProvider();
        IApplicationImageProvider GetApplicationImageProvider();
        IPhotometricFilesProvider GetPhotometricFilesProvider();
        ISketchImageProvider GetSketchImageProvider();
        IDeepLinkProvider GetDeepLingProvider();
        IAdditionalProductImageProvider GetAdditionalProductImagesProvider();
    }
}
