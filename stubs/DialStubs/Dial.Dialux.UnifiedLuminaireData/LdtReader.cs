// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): reads an
// EULUMDAT (LDT) or IES file, through the photometry stand-ins' shared reader (which turns IES into
// LDT), into a product with one data item and one LEO, as the host's loader does. Lengths in the
// file are millimetres, the ULD's metres. TM-14 and LTLI are converted by the host program only:
// this stand-in throws NotSupportedException for them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Dial.PhotometrySuite.Core;

namespace Dial.Dialux.UnifiedLuminaireData
{
    internal static class LdtReader
    {
        private const string NoLdt = "The data is no LDT or IES file; other photometry formats are converted by the host program only.";

        internal static XElement ReadProduct(byte[] content)
        {
            try
            {
                var distribution = LightDistribution.Read(content);
                if (distribution.IsIes)
                {
                    distribution = distribution.ToLdt();
                    content = Encoding.GetEncoding(28591).GetBytes(distribution.ToText());
                }
                return ReadProduct(content, distribution.Header);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                throw new NotSupportedException(NoLdt, e);
            }
        }

        private static XElement ReadProduct(byte[] content, List<string> lines)
        {
            // Line numbers below count from 0: line 12 of the array is line 13 of the file.
            int.Parse(lines[1].Trim(), CultureInfo.InvariantCulture);
            int lampSetCount = int.Parse(lines[25].Trim(), CultureInfo.InvariantCulture);
            string name = lines[8].Trim();

            var product = new ProductClass { Manufacturer = lines[0].Trim() };
            product.set_ArticleName(0, name);
            product.set_ArticleNo(0, lines[9].Trim());

            var dataItem = new DataItemClass { Name = name, Size = ToSize(LightDistribution.Number(lines[12]), LightDistribution.Number(lines[13]), LightDistribution.Number(lines[14])) };

            double leoLength = LightDistribution.Number(lines[15]);
            double leoWidth = LightDistribution.Number(lines[16]);
            var leo = new LightEmittingObjClass
            {
                ID = 1,
                Name = name,
                Shape2D = leoWidth == 0 && leoLength > 0 ? Shape2DType.L2DTYPE_ROUND : Shape2DType.L2DTYPE_RECTANGLE,
                Size = ToSize(leoLength, leoWidth, 0),
                HeightC0 = LightDistribution.Number(lines[17]) / 1000,
                HeightC90 = LightDistribution.Number(lines[18]) / 1000,
                HeightC180 = LightDistribution.Number(lines[19]) / 1000,
                HeightC270 = LightDistribution.Number(lines[20]) / 1000
            };
            leo.PhotometricObj.EtaA = LightDistribution.Number(lines[22]);

            for (int i = 0; i < lampSetCount; i++)
            {
                int first = 26 + 6 * i;
                var lampData = new LampDataClass
                {
                    NoLamps = (int)LightDistribution.Number(lines[first]),
                    Flux = LightDistribution.Number(lines[first + 2]),
                    TotalLoad = LightDistribution.Number(lines[first + 5])
                };
                lampData.set_Name(0, lines[first + 1].Trim());
                leo.AddLampData(lampData);
            }

            object photometry = content;
            UldXml.SetBytes(leo.Element, "Photometry", photometry);
            dataItem.AddLightEmittingObj(leo);
            product.AddDataItem(dataItem);
            return product.Element;
        }

        /// <summary>
        /// A width of 0 marks a round shape, whose length is its diameter in both directions.
        /// </summary>
        private static tagVec3D ToSize(double lengthInMillimetres, double widthInMillimetres, double heightInMillimetres)
        {
            double width = widthInMillimetres == 0 ? lengthInMillimetres : widthInMillimetres;
            return new tagVec3D { m_X = lengthInMillimetres / 1000, m_Y = width / 1000, m_Z = heightInMillimetres / 1000 };
        }
    }
}
