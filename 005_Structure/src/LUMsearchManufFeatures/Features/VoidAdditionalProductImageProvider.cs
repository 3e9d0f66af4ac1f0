/*
 * Supplies no additional product images: every call returns a new empty list, whatever the
 * article.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class VoidAdditionalProductImageProvider : IAdditionalProductImageProvider
    {
        public List<File> GetFiles(Article articleReference)
        {
            return new List<File>();
        }
    }
}
