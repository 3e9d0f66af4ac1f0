/*
 * Region that groups a set of countries. Its name is kept per language as a dial-defined
 * language-dependent info in the base object, and the constructor tags it with the Region tree
 * node type.
 */
using System.Collections.Generic;
using System.Linq;
using StructureEnums;

namespace Structure
{
    [System.Serializable]
    public class Region : BasicObject
    {
        #region Constructors

        public Region()
        {
            NodeType = (int)TreeNodeType.Region;
            // A HashSet keeps a country from being added twice, as far as Country's equality
            // allows.
            Countries = new HashSet<Country>();
        }
        #endregion

        #region Properties

        public HashSet<Country> Countries { get; private set; }

        /// <summary>
        /// DisplayName reads the name stored for language ID 0.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return GetName(0);
            }
        }
        #endregion

        #region Methods

        public string GetName(int langId)
        {
            string name = GetDialDefinedLDIString(LanguageDependentInfoTypes.RegionName, langId);
            return name;
        }

        public void SetName(int langId, string value)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.RegionName, langId, value);
        }

        /// <summary>
        /// Builds text such as "North (DE, AT)" from the name and the country codes joined by ", ".
        /// With a blank name the text starts with "[Unnamed region]", and with no countries it ends
        /// with "(empty)".
        /// </summary>
        public override string ToString()
        {
            string name = GetName(0);

            if (string.IsNullOrWhiteSpace(name))
            {
                // The Any check is needed because Aggregate without a seed throws on an empty
                // sequence.
                if (Countries.Any())
                    return "[Unnamed region] (" + Countries.Select(x => x.CountryCode).Aggregate((cur, nxt) => cur + ", " + nxt) + ")";
                else
                    return "[Unnamed region] (empty)";
            }
            else
            {
                if (Countries.Any())
                    return name + " (" + Countries.Select(x => x.CountryCode).Aggregate((cur, nxt) => cur + ", " + nxt) + ")";
                else 
                    return name + " (empty)";
            }
        }
        #endregion

    }
}
