/*
 * Supplies no sketch images: every call returns a new empty list.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
  public class VoidSketchImageProvider : ISketchImageProvider
    {
        public List<File> GetFiles(Article articleReference)
        {
            return new List<File>();
        }
    }
}
