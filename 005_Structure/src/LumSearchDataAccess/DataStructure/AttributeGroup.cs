/*
 * Plain container for one attribute group, its attributes, and its translations as pairs of
 * language ID and text, filled in by the XML importer.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class AttributeGroup
    {
        public int Id { get; set; }
        public string ReplicationId { get; set; }
        public string GroupDisplayName { get; set; }
        public List<ArticleAttribute> Attributes { get; set; }
        public List<KeyValuePair<int, string>> Translations { get; set; }
    }
}
