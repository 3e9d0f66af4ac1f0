/*
 * Holds a language-tagged hierarchy. The language ID is read and written as a dial-defined info
 * value of type LanguageID through the base object, and the tree's root items sit in a list.
 */
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    public class Hierarchy : BasicFilesObject
    {
        #region Properties

        public int LanguageID
        {
            get { return (int)GetDialDefinedInfoValue(InfoTypes.LanguageID, 0); }
            set { SetDialDefinedInfoValue(InfoTypes.LanguageID, value); }
        }


        public List<HierarchyItem> HierarchyTopLevelItems { get { return m_HierarchyTopLevelItems; } set { m_HierarchyTopLevelItems = value; } }
        #endregion


        #region Attributes

        /// <summary>
        /// Starts as an empty list rather than null, so roots can be added at once; the setter can
        /// still replace it.
        /// </summary>
        private List<HierarchyItem> m_HierarchyTopLevelItems = new List<HierarchyItem>();
        #endregion

    }
}
