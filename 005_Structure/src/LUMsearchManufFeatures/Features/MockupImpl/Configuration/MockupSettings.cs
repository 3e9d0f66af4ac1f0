using System;
using System.Collections.Generic;
using System.IO;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl.Configuration
{
    /// <summary>
    /// Settings shared by the mockup providers: the root folder of the test data, of which each
    /// provider reads its own sub folder, the random generator and the language codes to fill.
    /// </summary>
    [Serializable]
    public abstract class MockupSettings
    {
        private readonly string m_DataFolderName;

        protected MockupSettings(string dataFolderName)
        {
            m_DataFolderName = dataFolderName;
            PathToDataRootFolder = string.Empty;
            RandomGenerator = new Random();
            LanguageCodes = new List<string> { "en", "de" };
        }

        public string PathToDataRootFolder { get; set; }

        public Random RandomGenerator { get; set; }

        public List<string> LanguageCodes { get; set; }

        public string GetPathToDataFolder()
        {
            return Path.Combine(PathToDataRootFolder, m_DataFolderName);
        }
    }

    /// <summary>
    /// Settings of mockup providers that return between MinItemCount and MaxItemCount items.
    /// </summary>
    [Serializable]
    public abstract class ItemCountMockupSettings : MockupSettings
    {
        protected ItemCountMockupSettings(string dataFolderName) : base(dataFolderName)
        {
            MinItemCount = 1;
            MaxItemCount = 3;
        }

        public int MinItemCount { get; set; }

        public int MaxItemCount { get; set; }
    }

    [Serializable]
    public class AdditionalProductImageMockupSettings : ItemCountMockupSettings
    {
        public AdditionalProductImageMockupSettings() : base("AdditionalProductImages")
        {
        }
    }

    [Serializable]
    public class ApplicationImageMockupSettings : ItemCountMockupSettings
    {
        public ApplicationImageMockupSettings() : base("ApplicationImages")
        {
            MinTitleWords = 1;
            MaxTitleWords = 4;
            MinDescriptionWords = 10;
            MaxDescriptionWords = 40;
        }

        public int MinTitleWords { get; set; }

        public int MaxTitleWords { get; set; }

        public int MinDescriptionWords { get; set; }

        public int MaxDescriptionWords { get; set; }
    }

    /// <summary>
    /// Deep links are made up, so this provider reads no folder.
    /// </summary>
    [Serializable]
    public class DeepLinkMockupSettings : MockupSettings
    {
        public DeepLinkMockupSettings() : base(string.Empty)
        {
        }
    }

    /// <summary>
    /// The chance in percent that an article gets a PDF of each type.
    /// </summary>
    [Serializable]
    public class PdfMockupSettings : MockupSettings
    {
        public PdfMockupSettings() : base("Pdfs")
        {
            CataloguePagePercentage = 50;
            DataSheetPercentage = 50;
            MountingInstructionPercentage = 50;
            MaitenanceInstructionPercentage = 50;
            SecurityAnnotationsPercentage = 50;
        }

        public int CataloguePagePercentage { get; set; }

        public int DataSheetPercentage { get; set; }

        public int MountingInstructionPercentage { get; set; }

        public int MaitenanceInstructionPercentage { get; set; }

        public int SecurityAnnotationsPercentage { get; set; }
    }

    [Serializable]
    public class PhotometricFilesMockupSettings : ItemCountMockupSettings
    {
        public PhotometricFilesMockupSettings() : base("PhotometricFiles")
        {
        }
    }

    [Serializable]
    public class SketchImageMockupSettings : ItemCountMockupSettings
    {
        public SketchImageMockupSettings() : base("SketchImages")
        {
        }
    }
}
