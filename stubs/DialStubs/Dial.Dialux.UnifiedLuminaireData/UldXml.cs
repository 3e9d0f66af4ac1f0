// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): every ULD
// object keeps what the code sets in an XML element; these helpers read and write it. Numbers are
// written invariant, vectors as "x y z" in metres, byte contents (photometry, models) as base64.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Dial.Dialux.UnifiedLuminaireData
{
    internal static class UldXml
    {
        internal static string GetText(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? string.Empty;
        }

        internal static int GetInteger(XElement element, string name)
        {
            return (int?)element.Attribute(name) ?? 0;
        }

        internal static double GetNumber(XElement element, string name)
        {
            return (double?)element.Attribute(name) ?? 0.0;
        }

        internal static tagVec3D GetVector(XElement element, string name)
        {
            string[] parts = GetText(element, name).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var vector = new tagVec3D();
            if (parts.Length == 3)
            {
                vector.m_X = XmlConvert.ToDouble(parts[0]);
                vector.m_Y = XmlConvert.ToDouble(parts[1]);
                vector.m_Z = XmlConvert.ToDouble(parts[2]);
            }
            return vector;
        }

        internal static void SetVector(XElement element, string name, tagVec3D vector)
        {
            element.SetAttributeValue(name, XmlConvert.ToString(vector.m_X) + " " + XmlConvert.ToString(vector.m_Y) + " " + XmlConvert.ToString(vector.m_Z));
        }

        /// <summary>
        /// The dispatch interfaces hand vectors over as arrays of three numbers.
        /// </summary>
        internal static object[] ToVariant(tagVec3D vector)
        {
            return new object[] { vector.m_X, vector.m_Y, vector.m_Z };
        }

        internal static tagVec3D FromVariant(object value)
        {
            var values = (Array)value;
            return new tagVec3D
            {
                m_X = Convert.ToDouble(values.GetValue(0), CultureInfo.InvariantCulture),
                m_Y = Convert.ToDouble(values.GetValue(1), CultureInfo.InvariantCulture),
                m_Z = Convert.ToDouble(values.GetValue(2), CultureInfo.InvariantCulture)
            };
        }

        internal static string GetLanguageText(XElement element, string name, short languageID)
        {
            XElement text = FindLanguageText(element, name, languageID);
            return text == null ? string.Empty : text.Value;
        }

        internal static void SetLanguageText(XElement element, string name, short languageID, string value)
        {
            XElement text = FindLanguageText(element, name, languageID);
            if (text == null)
            {
                text = new XElement(name, new XAttribute("Language", languageID));
                element.Add(text);
            }
            text.Value = value ?? string.Empty;
        }

        private static XElement FindLanguageText(XElement element, string name, short languageID)
        {
            return element.Elements(name).FirstOrDefault(text => (int?)text.Attribute("Language") == languageID);
        }

        internal static byte[] GetBytes(XElement element, string name)
        {
            XElement content = element.Element(name);
            return content == null ? null : Convert.FromBase64String(content.Value);
        }

        internal static void SetBytes(XElement element, string name, object safearray)
        {
            element.SetElementValue(name, Convert.ToBase64String(ToBytes(safearray)));
        }

        internal static byte[] ToBytes(object safearray)
        {
            var bytes = safearray as byte[];
            if (bytes == null)
                throw new ArgumentException("A byte array is expected.");
            return bytes;
        }

        internal static XElement Child(XElement element, string name, int index)
        {
            XElement child = element.Elements(name).ElementAtOrDefault(index);
            if (child == null)
                throw new ArgumentOutOfRangeException("index", "There is no " + name + " " + index + ".");
            return child;
        }

        /// <summary>
        /// Reads the first element of the given name from bytes that this library saved (XML) or
        /// from an LDT or IES file; other photometry formats are not read by this stand-in.
        /// </summary>
        internal static XElement Load(object safearray, string name)
        {
            byte[] bytes = ToBytes(safearray);
            XElement root = IsXml(bytes) ? XElement.Load(new MemoryStream(bytes)) : LdtReader.ReadProduct(bytes);
            XElement found = root.DescendantsAndSelf(name).FirstOrDefault();
            if (found == null)
                throw new ArgumentException("The data holds no " + name + ".");
            return new XElement(found);
        }

        private static bool IsXml(byte[] bytes)
        {
            foreach (byte value in bytes)
            {
                if (value == 0xEF || value == 0xBB || value == 0xBF || char.IsWhiteSpace((char)value))
                    continue;
                return value == '<';
            }
            return false;
        }
    }
}
