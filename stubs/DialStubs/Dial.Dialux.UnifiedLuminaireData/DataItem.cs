// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): a data item
// (one luminaire case) with its size, place, model and light-emitting objects.
using System.Linq;
using System.Xml.Linq;

namespace Dial.Dialux.UnifiedLuminaireData
{
    /// <summary>
    /// Each wrapper holds one XElement and reads or writes it on every access, so two wrappers over
    /// the same element see each other's changes. get_DataItem and get_LightEmittingObj wrap the
    /// index-th child of that name anew on each call. The object-typed Size, Position and Rotation
    /// of IDataItemDisp8 pass through UldXml.ToVariant and FromVariant to the tagVec3D properties.
    /// AddLightEmittingObj casts its argument, so anything but a LightEmittingObjClass throws
    /// InvalidCastException.
    /// </summary>
    public interface IDataItem
    {
        tagVec3D Size { get; }
        int NrLightEmittingObj { get; }
        object get_LightEmittingObj(int index);
    }

    public interface IDataItemDisp8
    {
        string Name { get; set; }
        int Shape3D { get; set; }
        object Size { get; set; }
        object Position { get; set; }
        object Rotation { get; set; }
        int RotationOrder { get; set; }
        int NrDataItems { get; }
        object get_DataItem(int index);
        int NrLightEmittingObj { get; }
        object get_LightEmittingObj(int index);
        void AddLightEmittingObj(object lightEmittingObj);
        void LoadM3DFromSafearray(ref object data);
    }

    public class DataItemClass : IDataItem, IDataItemDisp8
    {
        internal readonly XElement Element;

        public DataItemClass()
        {
            Element = new XElement("DataItem");
        }

        internal DataItemClass(XElement element)
        {
            Element = element;
        }

        public string Name
        {
            get { return UldXml.GetText(Element, "Name"); }
            set { Element.SetAttributeValue("Name", value); }
        }

        public int Shape3D
        {
            get { return UldXml.GetInteger(Element, "Shape3D"); }
            set { Element.SetAttributeValue("Shape3D", value); }
        }

        public tagVec3D Size
        {
            get { return UldXml.GetVector(Element, "Size"); }
            set { UldXml.SetVector(Element, "Size", value); }
        }

        object IDataItemDisp8.Size
        {
            get { return UldXml.ToVariant(Size); }
            set { Size = UldXml.FromVariant(value); }
        }

        public tagVec3D Position
        {
            get { return UldXml.GetVector(Element, "Position"); }
            set { UldXml.SetVector(Element, "Position", value); }
        }

        object IDataItemDisp8.Position
        {
            get { return UldXml.ToVariant(Position); }
            set { Position = UldXml.FromVariant(value); }
        }

        public tagVec3D Rotation
        {
            get { return UldXml.GetVector(Element, "Rotation"); }
            set { UldXml.SetVector(Element, "Rotation", value); }
        }

        object IDataItemDisp8.Rotation
        {
            get { return UldXml.ToVariant(Rotation); }
            set { Rotation = UldXml.FromVariant(value); }
        }

        public int RotationOrder
        {
            get { return UldXml.GetInteger(Element, "RotationOrder"); }
            set { Element.SetAttributeValue("RotationOrder", value); }
        }

        public int NrDataItems
        {
            get { return Element.Elements("DataItem").Count(); }
        }

        public object get_DataItem(int index)
        {
            return new DataItemClass(UldXml.Child(Element, "DataItem", index));
        }

        public int NrLightEmittingObj
        {
            get { return Element.Elements("LightEmittingObj").Count(); }
        }

        public object get_LightEmittingObj(int index)
        {
            return new LightEmittingObjClass(UldXml.Child(Element, "LightEmittingObj", index));
        }

        public void AddLightEmittingObj(object lightEmittingObj)
        {
            Element.Add(((LightEmittingObjClass)lightEmittingObj).Element);
        }

        /// <summary>
        /// Keeps the case's M3D model as given.
        /// </summary>
        public void LoadM3DFromSafearray(ref object data)
        {
            UldXml.SetBytes(Element, "M3D", data);
        }
    }
}
