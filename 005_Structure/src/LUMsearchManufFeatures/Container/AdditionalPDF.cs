using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Container
{
    /// <summary>
    /// One kind of additional PDF of an article, with one file per language code.
    /// </summary>
    [Serializable]
    public class AdditionalPDF
    {
        public AdditionalPDF()
        {
            Files = new Dictionary<string, File>();
        }

        public LUMsearchManufFeatureAddtionalPDFTypes LUMsearchManufFeatureAdditionalPDFType { get; set; }

        public Dictionary<string, File> Files { get; set; }
    }
}
