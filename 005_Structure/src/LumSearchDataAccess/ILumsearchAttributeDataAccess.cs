using System.Collections.Generic;
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// Data access for imported attribute definitions and their localized defaults.
    /// </summary>
    public interface ILumsearchAttributeDataAccess
    {
        /// <summary>
        /// Returns the check sum of the currently imported xml file.
        /// </summary>
        string GetImportedXmlCheckSum();

        /// <summary>
        /// Initializes the AttributeGroup with data provided in the resource files.
        /// </summary>
        /// <param name="attributeGroupReplicationId">The attribute group replication id.</param>
        AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId);

        /// <summary>
        /// Initializes the Attribute with data provided in the resource files.
        /// </summary>
        /// <param name="attributeReplicationId">The attribute replication id.</param>
        ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId);

        /// <summary>
        /// Saves the groups and their children to the database.
        /// </summary>
        /// <param name="attributeGroups">The attribute groups.</param>
        void SaveAttributeGroups(IList<AttributeGroup> attributeGroups);
    }
}
