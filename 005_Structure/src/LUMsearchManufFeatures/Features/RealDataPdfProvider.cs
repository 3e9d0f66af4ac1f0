/*
 * Groups the article's LUMsearchPDF files into one AdditionalPDF per type, holding at most one
 * file per language, with groups ordered by the first file seen of each type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Structure.LUMsearchManufFeatures.Container;
using Structure.LUMsearchManufFeatures.Core;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataPdfProvider : IPdfProvider
    {
        public List<AdditionalPDF> GetPdfs(Article articleReference)
        {
            try
            {
                var pdfs = new List<AdditionalPDF>();

                foreach (var file in articleReference.Files)
                {
                    if (file.NodeSubType == (int) FileSubType.LUMsearchPDF)
                    {
                        // The type number is the internal name with the text "LUMsearchPDF"
                        // removed, so "LUMsearchPDF3" gives 3. A name that leaves non-numeric text
                        // makes Convert throw, and the catch then returns an empty list for the
                        // whole article.
                        var tempPdfType = Convert.ToInt32(file.InternalName.Replace("LUMsearchPDF", ""));
                        
                        var additionalPdf = new AdditionalPDF();
                        // Reuses the first existing group of this type. Otherwise the fresh
                        // AdditionalPDF from the line above is used.
                        foreach (var tempAdditionalPdf in (from tempAdditionalPdf in pdfs
                                                           where (int)tempAdditionalPdf.LUMsearchManufFeatureAdditionalPDFType == tempPdfType
                                                           select tempAdditionalPdf))
                        {
                            additionalPdf = tempAdditionalPdf;
                            break;
                        }

                        additionalPdf.LUMsearchManufFeatureAdditionalPDFType = (StructureEnums.LUMsearchManufFeatureAddtionalPDFTypes) tempPdfType;
                        // The first file for a language wins, and later files of the same type and
                        // language are ignored.
                        if (!(additionalPdf.Files.ContainsKey(file.LanguageID.ToString())))
                        {
                            additionalPdf.Files.Add(file.LanguageID.ToString(), file);
                        }
                        // A new group is added once; a reused group is already in the list.
                        if (!pdfs.Contains(additionalPdf))
                        {
                            pdfs.Add(additionalPdf);
                        }
                    }
                }
                return pdfs;
            }
            catch {}
            return new List<AdditionalPDF>();
        }
    }
}
