// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): a
// light-emitting object (LEO) with its surface, place, photometry (the LDT bytes it was loaded from
// or turned into) and lamp data.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dial.Dialux.UnifiedLuminaireData
{
    /// <summary>
    /// A LEO wraps one XElement. PhotometricObj is built over that same element, so EtaA is an
    /// attribute of the LEO itself, and each lamp set is a LampData child that get_LampData wraps
    /// anew on each call. Element is not readonly because LoadFromSafearray swaps it: when the old
    /// element has a parent, the loaded one takes its place in the tree, and the wrapper then
    /// points at the loaded one. Other wrappers still made over the old element keep the detached
    /// copy. SaveAsSafearray accepts format 0 only and gives back the stored Photometry bytes.
    /// </summary>
    public interface ILightEmittingObj3
    {
        tagVec3D Size { get; }
        int Shape2D { get; }
        PhotometricObj PhotometricObj { get; }
        double HeightC0 { get; }
        double HeightC90 { get; }
        double HeightC180 { get; }
        double HeightC270 { get; }
        int NrLampData { get; }
        ILampData get_LampData(int index);
    }

    public interface ILightEmittingObjDisp7
    {
        object SaveAsSafearray(int format);
    }

    public interface ILightEmittingObjDisp8 : ILightEmittingObjDisp7
    {
        int ID { get; set; }
        string Name { get; set; }
        int Shape2D { get; set; }
        object Size { get; set; }
        object Position { get; set; }
        object Rotation { get; set; }
        int RotationOrder { get; set; }
        void LoadFromSafearray(ref object data);
        void AddLampData(object lampData);
        void RemoveAllLampData();
    }

    public class LightEmittingObjClass : ILightEmittingObj3, ILightEmittingObjDisp8
    {
        internal XElement Element;

        public LightEmittingObjClass()
        {
            Element = new XElement("LightEmittingObj");
        }

        internal LightEmittingObjClass(XElement element)
        {
            Element = element;
        }

        public int ID
        {
            get { return UldXml.GetInteger(Element, "ID"); }
            set { Element.SetAttributeValue("ID", value); }
        }

        public string Name
        {
            get { return UldXml.GetText(Element, "Name"); }
            set { Element.SetAttributeValue("Name", value); }
        }

        public int Shape2D
        {
            get { return UldXml.GetInteger(Element, "Shape2D"); }
            set { Element.SetAttributeValue("Shape2D", value); }
        }

        public tagVec3D Size
        {
            get { return UldXml.GetVector(Element, "Size"); }
            set { UldXml.SetVector(Element, "Size", value); }
        }

        object ILightEmittingObjDisp8.Size
        {
            get { return UldXml.ToVariant(Size); }
            set { Size = UldXml.FromVariant(value); }
        }

        public tagVec3D Position
        {
            get { return UldXml.GetVector(Element, "Position"); }
            set { UldXml.SetVector(Element, "Position", value); }
        }

        object ILightEmittingObjDisp8.Position
        {
            get { return UldXml.ToVariant(Position); }
            set { Position = UldXml.FromVariant(value); }
        }

        public tagVec3D Rotation
        {
            get { return UldXml.GetVector(Element, "Rotation"); }
            set { UldXml.SetVector(Element, "Rotation", value); }
        }

        object ILightEmittingObjDisp8.Rotation
        {
            get { return UldXml.ToVariant(Rotation); }
            set { Rotation = UldXml.FromVariant(value); }
        }

        public int RotationOrder
        {
            get { return UldXml.GetInteger(Element, "RotationOrder"); }
            set { Element.SetAttributeValue("RotationOrder", value); }
        }

        public double HeightC0
        {
            get { return UldXml.GetNumber(Element, "HeightC0"); }
            set { Element.SetAttributeValue("HeightC0", value); }
        }

        public double HeightC90
        {
            get { return UldXml.GetNumber(Element, "HeightC90"); }
            set { Element.SetAttributeValue("HeightC90", value); }
        }

        public double HeightC180
        {
            get { return UldXml.GetNumber(Element, "HeightC180"); }
            set { Element.SetAttributeValue("HeightC180", value); }
        }

        public double HeightC270
        {
            get { return UldXml.GetNumber(Element, "HeightC270"); }
            set { Element.SetAttributeValue("HeightC270", value); }
        }

        public PhotometricObj PhotometricObj
        {
            get { return new PhotometricObj(Element); }
        }

        public int NrLampData
        {
            get { return Element.Elements("LampData").Count(); }
        }

        public ILampData get_LampData(int index)
        {
            return new LampDataClass(UldXml.Child(Element, "LampData", index));
        }

        public void AddLampData(object lampData)
        {
            Element.Add(((LampDataClass)lampData).Element);
        }

        public void RemoveAllLampData()
        {
            Element.Elements("LampData").Remove();
        }

        /// <summary>
        /// Replaces this LEO by the first one in the data: XML saved by this library, or an LDT or IES
        /// file, whose surface, heights, light output ratio, lamp sets and bytes it takes.
        /// </summary>
        public void LoadFromSafearray(ref object data)
        {
            XElement loaded = UldXml.Load(data, "LightEmittingObj");
            if (Element.Parent != null)
            {
                Element.ReplaceWith(loaded);
            }
            Element = loaded;
        }

        /// <summary>
        /// Gives the photometry as LDT (format 0), the only format this stand-in writes.
        /// </summary>
        public object SaveAsSafearray(int format)
        {
            if (format != 0)
                throw new NotSupportedException("Only LDT (format 0) is written by this stand-in of the host's ULD library.");
            return UldXml.GetBytes(Element, "Photometry");
        }
    }

    /// <summary>
    /// The photometry of a LEO: its light output ratio in percent.
    /// </summary>
    public class PhotometricObj
    {
        private readonly XElement m_Element;

        internal PhotometricObj(XElement lightEmittingObj)
        {
            m_Element = lightEmittingObj;
        }

        public double EtaA
        {
            get { return UldXml.GetNumber(m_Element, "EtaA"); }
            set { m_Element.SetAttributeValue("EtaA", value); }
        }
    }

    public interface ILampData
    {
        string get_Name(short languageID);
        void set_Name(short languageID, string name);
        int NoLamps { get; set; }
        double TotalLoad { get; set; }
        double Flux { get; set; }
    }

    public class LampDataClass : ILampData
    {
        internal readonly XElement Element;

        public LampDataClass()
        {
            Element = new XElement("LampData");
        }

        internal LampDataClass(XElement element)
        {
            Element = element;
        }

        public string get_Name(short languageID)
        {
            return UldXml.GetLanguageText(Element, "Name", languageID);
        }

        public void set_Name(short languageID, string name)
        {
            UldXml.SetLanguageText(Element, "Name", languageID, name);
        }

        public int NoLamps
        {
            get { return UldXml.GetInteger(Element, "NoLamps"); }
            set { Element.SetAttributeValue("NoLamps", value); }
        }

        /// <summary>
        /// Watts.
        /// </summary>
        public double TotalLoad
        {
            get { return UldXml.GetNumber(Element, "TotalLoad"); }
            set { Element.SetAttributeValue("TotalLoad", value); }
        }

        /// <summary>
        /// Lumens.
        /// </summary>
        public double Flux
        {
            get { return UldXml.GetNumber(Element, "Flux"); }
            set { Element.SetAttributeValue("Flux", value); }
        }
    }
}
