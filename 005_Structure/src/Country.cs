/*
 * Country node identified by its CountryCode, which is stored as a dial-defined Information entry.
 * Equality and the hash code use only that code, so two separately loaded Country objects with the
 * same code match in Equals, Contains and dictionary lookups.
 */
using System;
using StructureEnums;

namespace Structure
{
    [Serializable]
    public class Country : BasicObject
    {
        public Country()
        {
            NodeType = (int) NodeTypes.CountryType;
        }

        public string CountryCode
        {
            get { return GetDialDefinedInfoValue(InfoTypes.CountryCode, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.CountryCode, value); }
        }

        public string GetName(int langId)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langId);
        }

        public void SetName(int langId, string value)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langId, value);
        }

        #region Equals and GetHashCode implementation

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var country = obj as Country;
            return country != null && CountryCode == country.CountryCode;
        }

        public bool Equals(Country that)
        {
            return CountryCode == that.CountryCode;
        }

        public override int GetHashCode()
        {
            return CountryCode.GetHashCode();
        }

        /// <summary>
        /// Uses the name stored for language 0, with a placeholder when that name is empty or
        /// whitespace; for example, code "DE" without a name gives "[Unnamed country] (DE)".
        /// </summary>
        public override string ToString()
        {
            string name = GetName(0);
            if (string.IsNullOrWhiteSpace(name))
            {
                return "[Unnamed country] (" + CountryCode + ")";
            }
            return name + " (" + CountryCode + ")";
        }

        #endregion
    }
}
