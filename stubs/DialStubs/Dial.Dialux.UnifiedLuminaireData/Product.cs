// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): the ULD
// product (a luminaire with its data items, LEOs, lamps and filters). SaveSafeArray gives the
// product as UTF-8 XML; LoadFromSafearray reads that XML back, or an LDT or IES file.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Dial.Dialux.UnifiedLuminaireData
{
    public interface IProduct5
    {
        int ArticleID { get; set; }
        int NrDataItems { get; }
        IDataItem get_DataItem(int index);
    }

    /// <summary>
    /// The product as the creator and the loaders hand it out.
    /// </summary>
    public interface Product : IProduct5
    {
    }

    public interface IProductDisp6
    {
        int ArticleID { get; set; }
        string Manufacturer { get; set; }
        string get_ArticleName(short languageID);
        void set_ArticleName(short languageID, string name);
        string get_ArticleNo(short languageID);
        void set_ArticleNo(short languageID, string number);
        string get_Description(short languageID);
        void set_Description(short languageID, string description);
        int NrDataItems { get; }
        object get_DataItem(int index);
        void AddDataItem(object dataItem);
        object FilterController { get; set; }
        void LoadM4DFromSafearray(ref object data);
        object SaveSafeArray();
    }

    public class ProductClass : Product, IProductDisp6
    {
        internal XElement Element;

        public ProductClass()
        {
            Element = new XElement("Product");
        }

        internal ProductClass(XElement element)
        {
            Element = element;
        }

        public int ArticleID
        {
            get { return UldXml.GetInteger(Element, "ArticleID"); }
            set { Element.SetAttributeValue("ArticleID", value); }
        }

        public string Manufacturer
        {
            get { return UldXml.GetText(Element, "Manufacturer"); }
            set { Element.SetAttributeValue("Manufacturer", value); }
        }

        public string get_ArticleName(short languageID)
        {
            return UldXml.GetLanguageText(Element, "ArticleName", languageID);
        }

        public void set_ArticleName(short languageID, string name)
        {
            UldXml.SetLanguageText(Element, "ArticleName", languageID, name);
        }

        public string get_ArticleNo(short languageID)
        {
            return UldXml.GetLanguageText(Element, "ArticleNo", languageID);
        }

        public void set_ArticleNo(short languageID, string number)
        {
            UldXml.SetLanguageText(Element, "ArticleNo", languageID, number);
        }

        public string get_Description(short languageID)
        {
            return UldXml.GetLanguageText(Element, "Description", languageID);
        }

        public void set_Description(short languageID, string description)
        {
            UldXml.SetLanguageText(Element, "Description", languageID, description);
        }

        public int NrDataItems
        {
            get { return Element.Elements("DataItem").Count(); }
        }

        public IDataItem get_DataItem(int index)
        {
            return new DataItemClass(UldXml.Child(Element, "DataItem", index));
        }

        object IProductDisp6.get_DataItem(int index)
        {
            return get_DataItem(index);
        }

        public void AddDataItem(object dataItem)
        {
            Element.Add(((DataItemClass)dataItem).Element);
        }

        /// <summary>
        /// Null until a filter controller is set.
        /// </summary>
        public object FilterController
        {
            get
            {
                XElement controller = Element.Element("FilterController");
                return controller == null ? null : new FilterControllerClass(controller);
            }
            set
            {
                Element.Elements("FilterController").Remove();
                if (value != null)
                    Element.Add(((FilterControllerClass)value).Element);
            }
        }

        /// <summary>
        /// Keeps the luminaire's M4D model as given.
        /// </summary>
        public void LoadM4DFromSafearray(ref object data)
        {
            UldXml.SetBytes(Element, "M4D", data);
        }

        public object SaveSafeArray()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    Element.Save(writer);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Replaces this product by the one in the data: XML saved by SaveSafeArray, or an LDT or IES
        /// file (one data item with one LEO). Other formats throw NotSupportedException.
        /// </summary>
        public void LoadFromSafearray(ref object data)
        {
            Element = UldXml.Load(data, "Product");
        }
    }
}
