/*
 * Returns the article's own files marked as sketch images, in their original order and without
 * repeats, or an empty list if reading the files throws.
 */
using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
  public class RealDataSketchImageProvider : ISketchImageProvider
    {
       public List<File> GetFiles(Article articleReference)
       {
           try
           {
               var filesList = new List<File>();

               foreach (var file in articleReference.Files)
               {
                   if (file.NodeSubType == (int)FileSubType.SketchImage && !filesList.Contains(file))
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
