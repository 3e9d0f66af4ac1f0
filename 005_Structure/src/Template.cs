/*
 * Template node that keeps a list of Node references and sorts by an internal name. The name is
 * stored as a dial-defined Others entry in the inherited m_Infos list, which InternalName reads
 * and writes directly.
 */
using StructureEnums;
using System;

namespace Structure
{
    public class Template : BasicObject, IComparable<Template>
    {
        #region Constructor
        public Template()
        {
            NodeType = (int)NodeTypes.Template;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Starts empty; the setter replaces the list and accepts null.
        /// </summary>
        private System.Collections.Generic.List<Node> m_SubNodes = new System.Collections.Generic.List<Node>();
        #endregion

        #region Properties
        public System.Collections.Generic.List<Node> SubNodes
        {
            get { return m_SubNodes; }
            set { m_SubNodes = value; }
        }

        public string InternalName
        {
            get
            {
                var retVal = string.Empty;
                foreach (Information item in m_Infos)
                {
                    // Only the first dial-defined Others entry counts, and with no such entry the
                    // name is the empty string.
                    if (item.InformationTypeID == (int)InfoTypes.Others && item.DialDefined == (int)DialDefinedInformationTypes.DialDefined)
                    {
                        retVal = item.Content;
                        break;
                    }
                }
                return retVal;
            }
            set
            {
                // Created before the search but added only when no matching entry exists.
                var newInf = new Information();
                var found = false;
                foreach (Information item in m_Infos)
                {
                    if (item.InformationTypeID == (int)InfoTypes.Others && item.DialDefined == (int)DialDefinedInformationTypes.DialDefined)
                    {
                        // The existing entry is updated in place, so repeated sets never add a
                        // second Others entry.
                        item.Content = value;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    newInf.Content = value;
                    // A new entry gets ID -1 together with the dial-defined flag and the Others
                    // type the getter looks for.
                    newInf.ID = -1;
                    newInf.DialDefined = (int)DialDefinedInformationTypes.DialDefined;
                    newInf.InformationTypeID = (int)InfoTypes.Others;
                    m_Infos.Add(newInf);
                }
            }
        }

        #region IComparable<Template> Members

        public int CompareTo(Template other)
        {
            if (other == null)
                return 1;
            // A null other gives 1, so null sorts first. The comparison is case-sensitive and
            // culture-sensitive, and two templates without a name compare equal.
            return string.Compare(this.InternalName, other.InternalName, false);
        }

        #endregion

        #endregion
    }
}
