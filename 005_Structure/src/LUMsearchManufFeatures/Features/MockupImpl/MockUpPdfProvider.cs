/*
 * Decides at random which of five additional PDF types an article gets and fills each chosen type
 * with a random PDF per language. GetPdfs rolls once per type against that type's percentage, in a
 * fixed order. GetPdf lists the folder's .pdf files, picks one for each configured language and
 * reads it into memory as an OtherFiles file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Structure.LUMsearchManufFeatures.Container;
using Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    [Serializable]
    public class MockUpPdfProvider : IPdfProvider
    {
        private readonly PdfMockupSettings _settings = new PdfMockupSettings();

        public MockUpPdfProvider(PdfMockupSettings settings)
        {
            _settings = settings;
        }

        public List<AdditionalPDF> GetPdfs(Article articleReference)
        {
            var randomGenerator = _settings.RandomGenerator;
            var pdfs = new List<AdditionalPDF>();

            // Next(100) yields 0 to 99, so a percentage of 30 includes the type on 30 of 100
            // rolls, 0 never includes it, and 100 or more always does. The five rolls are
            // independent, and the list keeps this order.
            if (randomGenerator.Next(100) < _settings.CataloguePagePercentage)
                pdfs.Add(GetPdf(LUMsearchManufFeatureAddtionalPDFTypes.CataloguePage));

            if (randomGenerator.Next(100) < _settings.DataSheetPercentage)
                pdfs.Add(GetPdf(LUMsearchManufFeatureAddtionalPDFTypes.Datasheet));

            if (randomGenerator.Next(100) < _settings.MountingInstructionPercentage)
                pdfs.Add(GetPdf(LUMsearchManufFeatureAddtionalPDFTypes.MountingInstruction));

            if (randomGenerator.Next(100) < _settings.MaitenanceInstructionPercentage)
                pdfs.Add(GetPdf(LUMsearchManufFeatureAddtionalPDFTypes.MaintenanceInstruction));

            if (randomGenerator.Next(100) < _settings.SecurityAnnotationsPercentage)
                pdfs.Add(GetPdf(LUMsearchManufFeatureAddtionalPDFTypes.SecurityAnnotation));

            return pdfs;
        }

        private AdditionalPDF GetPdf(LUMsearchManufFeatureAddtionalPDFTypes pdfType)
        {
            var additionalPdf = new AdditionalPDF();
            additionalPdf.LUMsearchManufFeatureAdditionalPDFType = pdfType;

            var randomGenerator = _settings.RandomGenerator;

            // Only .pdf files at the top level count, and the folder is listed again for every
            // chosen type.
            var pathToFiles = Directory.GetFiles(_settings.GetPathToDataFolder(), "*.pdf", SearchOption.TopDirectoryOnly);
            int fileCount = pathToFiles.Length;

            foreach (string languageCode in _settings.LanguageCodes)
            {
                // Several languages may get the same file. With no PDFs in the folder, this index
                // throws.
                int randomImageIndex = randomGenerator.Next(fileCount);
                string pathToFile = pathToFiles[randomImageIndex];

                File file = GetFileObject(pathToFile);

                // This relies on a new AdditionalPDF already having a Files collection, keyed here
                // by language code.
                additionalPdf.Files.Add(languageCode, file);
            }

            return additionalPdf;
        }

        /// <summary>
        /// PDFs are tagged OtherFiles, whereas the image mocks use Picture.
        /// </summary>
        private File GetFileObject(string pathToFile)
        {
            var file = new File(pathToFile)
            {
                BinaryContent = System.IO.File.ReadAllBytes(pathToFile),
                FileCategory = (int) FileCategory.OtherFiles
            };
            return file;
        }
    }
}
