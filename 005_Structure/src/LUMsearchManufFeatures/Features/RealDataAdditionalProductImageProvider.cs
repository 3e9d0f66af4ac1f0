/*
 * Returns the article's own files marked as additional product images, in their original order and
 * without repeats. Any exception, such as from a missing file collection, yields an empty list
 * instead.
 */
using System;
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Core;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataAdditionalProductImageProvider : IAdditionalProductImageProvider
    {
        public List<File> GetFiles(Article articleReference)
        {
            try
            {
                var filesList = new List<File>();

                foreach (var file in articleReference.Files)
                {
                    if (file.NodeSubType == (int) StructureEnums.FileSubType.AdditionalProdImage &&
                        !filesList.Contains(file))
                    {
                        filesList.Add(file);
                    }
                }

                return filesList;
            }
            catch {}

            return new List<File>();
        }
    }
}
