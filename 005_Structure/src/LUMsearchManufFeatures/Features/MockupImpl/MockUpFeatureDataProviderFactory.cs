/*
 * Assembles mock feature providers that read from one data root and draw from one Random. The
 * constructor creates the generator once and gives it, together with dataRootPath, to each of the
 * six settings objects. Each Get method then wraps the matching settings object in a new provider.
 * All providers from one factory share that generator, so their random draws interleave in a
 * single sequence.
 */
using System;
using Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    [Serializable]
    public class MockUpFeatureDataProviderFactory : IFeatureDataProviderFactory
    {
        /// <summary>
        /// Only PathToDataRootFolder and RandomGenerator are set here. Counts, percentages and
        /// language codes keep whatever values the settings classes start with.
        /// </summary>
        private readonly AdditionalProductImageMockupSettings _additionalImagesSettings = new AdditionalProductImageMockupSettings();
        private readonly ApplicationImageMockupSettings _applicationImageSettings = new ApplicationImageMockupSettings();

        private readonly DeepLinkMockupSettings _deepLinkSettings = new DeepLinkMockupSettings();
        private readonly PdfMockupSettings _pdfSettings = new PdfMockupSettings();

        private readonly PhotometricFilesMockupSettings _photometricFileSettings = new PhotometricFilesMockupSettings();
        private readonly SketchImageMockupSettings _sketchImageSettings = new SketchImageMockupSettings();

        public MockUpFeatureDataProviderFactory(string dataRootPath)
        {
            // The generator is created once and unseeded, so each factory instance yields
            // different data while all of its providers share one sequence.
            var randomizer = new Random();

            _pdfSettings.PathToDataRootFolder = dataRootPath;
            _pdfSettings.RandomGenerator = randomizer;

            _applicationImageSettings.PathToDataRootFolder = dataRootPath;
            _applicationImageSettings.RandomGenerator = randomizer;

            _photometricFileSettings.PathToDataRootFolder = dataRootPath;
            _photometricFileSettings.RandomGenerator = randomizer;

            _sketchImageSettings.PathToDataRootFolder = dataRootPath;
            _sketchImageSettings.RandomGenerator = randomizer;

            _deepLinkSettings.PathToDataRootFolder = dataRootPath;
            _deepLinkSettings.RandomGenerator = randomizer;

            _additionalImagesSettings.PathToDataRootFolder = dataRootPath;
            _additionalImagesSettings.RandomGenerator = randomizer;
        }

        #region IFeatureDataProviderFactory Members

        /// <summary>
        /// A new provider is created on each call, but every provider of one kind receives the same
        /// settings instance.
        /// </summary>
        public IPdfProvider GetAdditionalPdfProvider()
        {
            return new MockUpPdfProvider(_pdfSettings);
        }

        public IApplicationImageProvider GetApplicationImageProvider()
        {
            return new MockUpApplicationImageProvider(_applicationImageSettings);
        }

        public IPhotometricFilesProvider GetPhotometricFilesProvider()
        {
            return new MockUpPhotometricFilesProvider(_photometricFileSettings);
        }

        public ISketchImageProvider GetSketchImageProvider()
        {
            return new MockUpSketchImageProvider(_sketchImageSettings);
        }

        public IDeepLinkProvider GetDeepLingProvider()
        {
            return new MockUpDeepLinkProvider(_deepLinkSettings);
        }

        public IAdditionalProductImageProvider GetAdditionalProductImagesProvider()
        {
            return new MockUpAdditionalProductImageProvider(_additionalImagesSettings);
        }

        #endregion
    }
}
