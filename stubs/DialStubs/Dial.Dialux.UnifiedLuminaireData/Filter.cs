// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): the colour
// filters of a product, and which LEO each filter is put on.
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Dial.Dialux.UnifiedLuminaireData
{
    /// <summary>
    /// The controller, filters and relations each wrap one XElement. Adding an object appends its
    /// element under the controller, and the get_ methods wrap the index-th child of that name anew
    /// on each call. A relation ties one LeoID to any number of FilterObjID children, written in
    /// the invariant culture. put_Spectrum joins the values with blanks through XmlConvert, writes
    /// empty text when Values is null, then sets Type on that Spectrum element.
    /// </summary>
    public interface IFilterControllerDisp
    {
        int NrFilterObj { get; }
        object get_FilterObj(int index);
        void AddFilterObj(object filterObj);
        int NrFilterRelationObj { get; }
        object get_FilterRelationObj(int index);
        void AddFilterRelationObj(object filterRelationObj);
    }

    public class FilterControllerClass : IFilterControllerDisp
    {
        internal readonly XElement Element;

        public FilterControllerClass()
        {
            Element = new XElement("FilterController");
        }

        internal FilterControllerClass(XElement element)
        {
            Element = element;
        }

        public int NrFilterObj
        {
            get { return Element.Elements("FilterObj").Count(); }
        }

        public object get_FilterObj(int index)
        {
            return new FilterObjClass(UldXml.Child(Element, "FilterObj", index));
        }

        public void AddFilterObj(object filterObj)
        {
            Element.Add(((FilterObjClass)filterObj).Element);
        }

        public int NrFilterRelationObj
        {
            get { return Element.Elements("FilterRelationObj").Count(); }
        }

        public object get_FilterRelationObj(int index)
        {
            return new FilterRelationObjClass(UldXml.Child(Element, "FilterRelationObj", index));
        }

        public void AddFilterRelationObj(object filterRelationObj)
        {
            Element.Add(((FilterRelationObjClass)filterRelationObj).Element);
        }
    }

    public interface FilterObj
    {
        int ID { get; set; }
        string SpectrumName { get; set; }
        void set_ArticleName(short languageID, string name);
        void set_ArticleNo(short languageID, string number);
        void put_Spectrum(_SPECTRUM spectrum);
    }

    public class FilterObjClass : FilterObj
    {
        internal readonly XElement Element;

        public FilterObjClass()
        {
            Element = new XElement("FilterObj");
        }

        internal FilterObjClass(XElement element)
        {
            Element = element;
        }

        public int ID
        {
            get { return UldXml.GetInteger(Element, "ID"); }
            set { Element.SetAttributeValue("ID", value); }
        }

        public string SpectrumName
        {
            get { return UldXml.GetText(Element, "SpectrumName"); }
            set { Element.SetAttributeValue("SpectrumName", value); }
        }

        public void set_ArticleName(short languageID, string name)
        {
            UldXml.SetLanguageText(Element, "ArticleName", languageID, name);
        }

        public void set_ArticleNo(short languageID, string number)
        {
            UldXml.SetLanguageText(Element, "ArticleNo", languageID, number);
        }

        /// <summary>
        /// Keeps the spectrum's values, separated by blanks, and its type.
        /// </summary>
        public void put_Spectrum(_SPECTRUM spectrum)
        {
            Element.SetElementValue("Spectrum", string.Join(" ", (spectrum.Values ?? new double[0]).Select(XmlConvert.ToString)));
            Element.Element("Spectrum").SetAttributeValue("Type", spectrum.Type);
        }
    }

    public interface IFilterRelationObjDisp
    {
        int ID { get; set; }
        int LeoID { get; set; }
        void AddFilterObjID(int filterObjID);
    }

    public class FilterRelationObjClass : IFilterRelationObjDisp
    {
        internal readonly XElement Element;

        public FilterRelationObjClass()
        {
            Element = new XElement("FilterRelationObj");
        }

        internal FilterRelationObjClass(XElement element)
        {
            Element = element;
        }

        public int ID
        {
            get { return UldXml.GetInteger(Element, "ID"); }
            set { Element.SetAttributeValue("ID", value); }
        }

        public int LeoID
        {
            get { return UldXml.GetInteger(Element, "LeoID"); }
            set { Element.SetAttributeValue("LeoID", value); }
        }

        public void AddFilterObjID(int filterObjID)
        {
            Element.Add(new XElement("FilterObjID", filterObjID.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
