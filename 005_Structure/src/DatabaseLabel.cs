/*
 * Database label node, created with NodeType DatabaseLabelType and NodeSubType Database1; its
 * internal name and per-language display names are stored as dial-defined entries in BasicObject.
 */
using System;
using StructureEnums;

namespace Structure
{
    [Serializable]
    public class DatabaseLabel : BasicObject
    {
        public DatabaseLabel()
        {
            NodeType = (int) NodeTypes.DatabaseLabelType;
            NodeSubType = (int) DatabaseTypes.Database1;
        }

        public string InternalName
        {
            get { return GetDialDefinedInfoValue(InfoTypes.InternalName, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.InternalName, value); }
        }

        /// <summary>
        /// Returns string.Empty when no text exists for langId.
        /// </summary>
        public string GetDisplayName(int langId)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.DbLabelDisplayName, langId);
        }

        public void SetDisplayName(int langId, string value)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.DbLabelDisplayName, langId, value);
        }
    }
}
