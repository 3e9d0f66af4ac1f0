/*
 * Supplies no additional PDFs: each call returns a new empty list, whatever the article.
 */
using System;
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class VoidPdfProvider : IPdfProvider
    {
        public List<AdditionalPDF> GetPdfs(Article articleReference)
        {
            return new List<AdditionalPDF>();
        }
    }
}
