using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A row of DA_Attributes, whose ID is also its node ID; the name translations are its
    /// dial-defined Name texts.
    /// </summary>
    [Serializable]
    public class DynamicAttribute : BasicObject
    {
        public DynamicAttribute()
        {
            Maskings = new List<DynamicAttributeMasking>();
        }

        public string Name { get; set; }

        public DynamicAttributeType AttributeType { get; set; }

        public int CategoryId { get; set; }

        public DynamicAttributeSection Section { get; set; }

        public int SortIndex { get; set; }

        /// <summary>
        /// Column TypeNumber; attribute values are linked to nodes under this type name.
        /// </summary>
        public string TypeName { get; set; }

        public string ProductPart { get; set; }

        public string SearchCategory { get; set; }

        public List<DynamicAttributeMasking> Maskings { get; set; }

        public LanguageDependentInformation NameLDI
        {
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Name); }
        }
    }

    /// <summary>
    /// Ids of table DA_Type.
    /// </summary>
    public enum DynamicAttributeType
    {
    }

    /// <summary>
    /// Ids of table DA_Section.
    /// </summary>
    public enum DynamicAttributeSection
    {
    }

    /// <summary>
    /// A row of DA_Category.
    /// </summary>
    [Serializable]
    public class DynamicAttributeCategory
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public DynamicAttributeSection Section { get; set; }

        public int SortNo { get; set; }

        public bool Flag { get; set; }
    }

    /// <summary>
    /// A row of DA_RuleMasking: how a rule shows the attribute, renamed or hidden.
    /// </summary>
    [Serializable]
    public class DynamicAttributeMasking
    {
        public int AttributeId { get; set; }

        public string RuleName { get; set; }

        public string MaskedName { get; set; }

        public bool IsHidden { get; set; }
    }
}
