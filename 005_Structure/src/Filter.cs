using System;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A filter geometry: its name and number are dial-defined texts, its transmission is the
    /// referenced spectrum.
    /// </summary>
    [Serializable]
    public class Filter : Geometry
    {
        public Filter()
        {
            NodeSubType = (int)GeometrySubType.FILTER;
        }

        public LanguageDependentInformation Name
        {
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Name); }
        }

        public LanguageDependentInformation Number
        {
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Number); }
        }

        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public string GetNumber(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Number, langID);
        }
    }
}
