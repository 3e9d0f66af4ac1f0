using System;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A design category node; its sub type is the design criterion, its name a dial-defined text
    /// and DxID the DIALux id kept as a numeric info.
    /// </summary>
    [Serializable]
    public class DesignCategory : BasicObject
    {
        private const LanguageDependentInfoTypes NameType = (LanguageDependentInfoTypes)(int)LanguageDependentInformationTypes.DesignCategoryName;

        public DesignCategory()
        {
            NodeType = (int)NodeTypes.DesignCategory;
        }

        public int DxID
        {
            get { return (int)GetDialDefinedInfoValue((InfoTypes)(int)InformationTypes.DesignCategoryDialuxID, 0.0); }
            set { SetDialDefinedInfoValue((InfoTypes)(int)InformationTypes.DesignCategoryDialuxID, (double)value); }
        }

        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(NameType, langID);
        }

        /// <summary>
        /// The stored name entry, so changes to it are kept; a new empty entry when there is none.
        /// </summary>
        public LanguageDependentInformation GetNameLDI()
        {
            return GetDialDefinedLDI(NameType) ?? new LanguageDependentInformation();
        }
    }
}
