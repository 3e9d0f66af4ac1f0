/*
 * Imports attribute groups, their attributes and nested detail attributes from XML into a database
 * through DBA. Either ImportXml overload checks the target file and creates a new DBA and
 * XmlDocument in the _dba and _document fields. It then calls ReadGroups, which builds the whole
 * object tree from _document, and SaveGroups, which passes that tree to
 * LumsearchDataAccess.SaveAttributeGroups on an opened connection. The read methods need _document
 * loaded first, and every import call replaces both fields. No exception is caught here, so
 * missing files, malformed XML, non-numeric IDs and database errors all reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess.XmlImporter
{
    public class LumSearchXmlImporter
    {
        private DBA _dba;
        private XmlDocument _document;
        /// <summary>
        /// Path of the XML file read by the parameterless ImportXml; the string overload ignores
        /// it.
        /// </summary>
        public string SourceFile { get; set; }
        /// <summary>
        /// Path of an existing database file to write into; both overloads throw
        /// FileNotFoundException when it is absent.
        /// </summary>
        public string TargetFile { get; set; }

        public void ImportXml()
        {
            if (!System.IO.File.Exists(SourceFile))
            {
                throw new FileNotFoundException("Source file not found");
            }

            if (!System.IO.File.Exists(TargetFile))
            {
                throw new FileNotFoundException("Target file not found");
            }
            _dba = new DBA(TargetFile);
            _document = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched.
            _document.XmlResolver = null;
            _document.Load(SourceFile);
            // ReadGroups can return null, which is passed on to SaveGroups unchanged.
            var attributeGroups = ReadGroups();
            SaveGroups(attributeGroups);
        }

        public void ImportXml(string xmlContent)
        {
            if (!System.IO.File.Exists(TargetFile))
            {
                throw new FileNotFoundException("Target file not found");
            }
            _dba = new DBA(TargetFile);
            _document = new XmlDocument();
            _document.XmlResolver = null;
            // Assigning InnerXml parses the string and throws XmlException when it is not
            // well-formed.
            _document.InnerXml = xmlContent;
            var attributeGroups = ReadGroups();
            SaveGroups(attributeGroups);
        }

        
        private List<AttributeGroup> ReadGroups()
        {
            // A document without text content yields null rather than an empty list. For example,
            // <Root><ArticleAttributeGroup Id="1"/></Root> has an empty InnerText even though it
            // contains a group.
            if(string.IsNullOrEmpty(_document.InnerText)) return null;

            var attributeGroups = new List<AttributeGroup>();
            // Groups are found by element name at any depth in the document.
            foreach (XmlNode node  in _document.GetElementsByTagName("ArticleAttributeGroup"))
            {
                var attributeGroup = new AttributeGroup();
                foreach (XmlAttribute attribute in node.Attributes) //top level node attribute XmlAttribute: "Id", "ReplicationId"
                {
                    switch (attribute.Name)
                    {
                        case "Id":
                            // Convert.ToInt32 throws FormatException for non-numeric text, and a
                            // group without an Id attribute keeps 0.
                            attributeGroup.Id = Convert.ToInt32(attribute.InnerText);
                            break;
                        case "ReplicationId":
                            attributeGroup.ReplicationId = attribute.InnerText;
                            break;
                    }
                }

                foreach (XmlNode childNode in node.ChildNodes) // second level nodes
                {
                    switch (childNode.Name)
                    {
                        case "InternalName":
                            attributeGroup.GroupDisplayName = childNode.InnerText;
                            break;
                    }
                }

                // Attributes are matched to the group by its Id, so every group rescans the full
                // attribute list.
                attributeGroup.Attributes = ReadAttributes(attributeGroup.Id);
                attributeGroup.Translations = ReadTranslations(node);
                attributeGroups.Add(attributeGroup);

            }
            return attributeGroups;
        }

        private List<ArticleAttribute> ReadAttributes(int groupId)
        {
            var attributes = new List<ArticleAttribute>();

            // Only the first ArticleAttributes element is read; without one, the indexer yields
            // null and the loop throws NullReferenceException. Each child is expected to be an
            // element, since Attributes is null for other node kinds.
            foreach (XmlNode node in _document.GetElementsByTagName("ArticleAttributes")[0].ChildNodes)
            {
                var attribute = new ArticleAttribute  {Type = GetAttributeType(node), Details = new List<ArticleAttribute>()};
                // Stays 0 when the element has no AttributeGroupId child, and an attribute left at
                // 0 then matches any group whose Id is 0.
                var parentGroupId = 0;
                foreach (XmlAttribute xmlAttribute in node.Attributes)
                {
                    switch (xmlAttribute.Name)
                    {
                        case "Id":
                            attribute.Id = Convert.ToInt32(xmlAttribute.InnerText);
                            break;
                        case "ReplicationId":
                            attribute.ReplicationId = xmlAttribute.InnerText;
                            break;
                    }
                }

                foreach (XmlNode childNode in node.ChildNodes) // second level nodes
                {
                    switch (childNode.Name)
                    {
                        case "AttributeGroupId":
                            parentGroupId = Convert.ToInt32(childNode.InnerText);
                            break;
                        case "InternalName":
                            attribute.LocalizedDisplayName = childNode.InnerText;
                            break;
                        case "Details":
                            // The Id attribute was already read by the loop above, so the details
                            // receive this attribute's Id as their ParentId.
                            attribute.Details = ReadAttributeDetails(attribute.Id, childNode);
                            break;
                        case "DataMiningKeywords":
                            attribute.DataMiningKeywords = childNode.InnerText;
                            break;
                    }
                }

                // Attributes belonging to other groups are discarded here, after being fully
                // parsed, details included.
                if (parentGroupId != groupId) continue;
                // Top-level attributes get ParentId 0, which separates them from details, whose
                // ParentId is their parent attribute's Id.
                attribute.ParentId = 0;
                attribute.Translations = ReadTranslations(node);
                attributes.Add(attribute);
            }
            return attributes;
        }

        /// <summary>
        /// Reads every child of a Details element as one detail attribute. Details take no
        /// AttributeGroupId and no nested Details, so their Details list stays null.
        /// </summary>
        private List<ArticleAttribute> ReadAttributeDetails(int parentId, XmlNode parentNode)
        {
            var attributeDetails = new List<ArticleAttribute>();
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                var attribute = new ArticleAttribute {Type = GetAttributeType(node)};
                foreach (XmlAttribute xmlAttribute in node.Attributes)
                {
                    switch (xmlAttribute.Name)
                    {
                        case "Id":
                            attribute.Id = Convert.ToInt32(xmlAttribute.InnerText);
                            break;
                        case "ReplicationId":
                            attribute.ReplicationId = xmlAttribute.InnerText;
                            break;
                    }
                }

                foreach (XmlNode childNode in node.ChildNodes) // second level nodes
                {
                    switch (childNode.Name)
                    {
                        case "InternalName":
                            attribute.LocalizedDisplayName = childNode.InnerText;
                            break;
                        case "DataMiningKeywords":
                            attribute.DataMiningKeywords = childNode.InnerText;
                            break;
                    }
                }

                attribute.ParentId = parentId;
                attribute.Translations = ReadTranslations(node);
                attributeDetails.Add(attribute);
            }
            return attributeDetails;
        }

        /// <summary>
        /// Collects every Locale and Text pair under any LocalizedNames child of the node, in
        /// document order and keeping duplicates. A locale of de gives 1031 and en gives 2057; any
        /// other or missing locale gives 0, and a missing Text gives an empty string.
        /// </summary>
        private List<KeyValuePair<int, string>> ReadTranslations(XmlNode parentNode)
        {
            var translations = new List<KeyValuePair<int, string>>();
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if(node.Name != "LocalizedNames") continue;
                foreach (XmlNode translation in node.ChildNodes)
                {
                    var locale = string.Empty;
                    var text = string.Empty;
                    foreach (XmlNode childNode in translation.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "Locale":
                                locale = childNode.InnerText;
                                break;
                            case "Text":
                                text = childNode.InnerText;
                                break;
                        }
                    }
                    var langId = LangIdConverter.IsoToLangId(locale);
                    var kvp = new KeyValuePair<int, string>(langId, text);
                    translations.Add(kvp);
                }
            }
            return translations;
        }

        #region Database

        /// <summary>
        /// The close in finally runs even when OpenDBConnection throws, and the original exception
        /// still propagates.
        /// </summary>
        private void SaveGroups(List<AttributeGroup> groups)
        {
            try
            {
                _dba.OpenDBConnection();
                _dba.LumsearchDataAccess.SaveAttributeGroups(groups);
            }
            finally
            {
                _dba.CloseDBConnection();
            }
        }

        #endregion

        /// <summary>
        /// Maps the element name to an attribute type, falling back to Tagged for unknown names.
        /// </summary>
        private AttributeType GetAttributeType(XmlNode attributeXmlNode)
        {
            var nodeName = attributeXmlNode.Name;
            switch (nodeName)
            {
                case "TextualArticleAttribute":
                    return AttributeType.String;
                case "TaggingArticleAttribute":
                    return AttributeType.Tagged;
                case "NumericArticleAttribute":
                {
                    // The first RangeBehaviour child reading Range or MultipleDiscrete decides the
                    // type. Other values keep the scan going, and with no match the type is
                    // Numeric.
                    foreach (XmlNode childNode in attributeXmlNode.ChildNodes)
                    {
                        if (childNode.Name == "RangeBehaviour")
                        {
                            nodeName = childNode.InnerText;
                            switch (nodeName)
                            {
                                case "Range":
                                    return AttributeType.Range;
                                case "MultipleDiscrete":
                                    return AttributeType.MultipleNumeric;
                            }
                        }
                    }

                    return AttributeType.Numeric;
                }
                default:
                    return AttributeType.Tagged;
            }
        }

    }
}
