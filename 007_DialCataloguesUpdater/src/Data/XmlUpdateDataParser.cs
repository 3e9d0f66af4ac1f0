/*
 * Reads an XML file into one UpdateData per Update/UpdateData element. Each field is first looked
 * up as a child of that element. When it is missing or blank, the lookup falls back to the first
 * matching child of an Update element, so values given once there serve as defaults for every
 * entry. Parse loads the document into _document, which the lookup helpers then read, so they work
 * only during enumeration of Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Dial.Catalogues.Updater.Data
{
    internal class XmlUpdateDataParser : IUpdateDataParser
    {
        #region Private Variables

        /// <summary>
        /// Set by Parse before any lookup; the fallback in GetSingleStringDataValue queries it.
        /// </summary>
        private XmlDocument _document;

        #endregion

        #region Constructor

        public XmlUpdateDataParser(string filename)
        {
            Filename = filename;
        }

        #endregion

        #region Properties

        public string Filename { get; private set; }

        #endregion

        #region Private Methods

        private bool GetSingleBoolDataValue(XmlNode updateDataNode, string nodeKey)
        {
            // Only the exact text "1" after trimming gives true; "true" or a missing value give
            // false.
            return GetSingleStringDataValue(updateDataNode, nodeKey) == "1";
        }

        private int GetSingleIntDataValue(XmlNode updateDataNode, string nodeKey)
        {
            // int.Parse throws a FormatException when neither the entry nor the default holds a
            // number, including when both are absent.
            return int.Parse(GetSingleStringDataValue(updateDataNode, nodeKey));
        }

        private string GetSingleStringDataValue(XmlNode updateDataNode, string nodeKey)
        {
            string result = string.Empty;
            var node = updateDataNode.SelectSingleNode(nodeKey);
            
            if (node != null)
            {
                result = node.InnerText;
            }

            // Blank text counts as missing, so an empty element in the entry still falls back to
            // the default.
            if (string.IsNullOrWhiteSpace(result))
            {
                // Searches from the document root and takes the first match, so with several
                // Update elements the first one's value is used. For example, an Update holding
                // NumberOfDownloadRetries 3 and an UpdateData without that element gives 3.
                node = _document.SelectSingleNode("//Update/" + nodeKey);
            
                if (node != null)
                {
                    result = node.InnerText;
                }
            }

            // Returns an empty string when neither node exists.
            return result.Trim();
        }

        #endregion

        #region Static Public Methods

        public static IList<UpdateData> Parse(string filename)
        {
            // ToList makes the file load and every entry parse at once, so errors surface here.
            return new XmlUpdateDataParser(filename).Parse().ToList();
        }

        #endregion


        public IEnumerable<UpdateData> Parse()
        {
            _document = new XmlDocument();
            // With no resolver, external references such as DTDs are not fetched while loading.
            _document.XmlResolver = null;
            _document.Load(Filename);

            var updateListNodes = _document.SelectNodes("//Update/UpdateData");

            if (updateListNodes != null)
            {
                foreach (XmlNode node in updateListNodes)
                {
                    // Each entry is built as the loop reaches it. The label gets a trailing space
                    // appended, so a missing label becomes a single space.
                    yield return new UpdateData()
                    {
                        CatalogueExecutableFilename = GetSingleStringDataValue(node, "CatalogueExecutableFilename"),
                        CatalogueStartupArguments = GetSingleStringDataValue(node, "CatalogueStartupArguments"),
                        CatalogueDatabaseLocation = GetSingleStringDataValue(node, "CatalogueDatabaseLocation"),
                        CatalogueUpdateLocation = GetSingleStringDataValue(node, "CatalogueUpdateLocation"),
                        CatalogueUpdateInformationUrl = GetSingleStringDataValue(node, "CatalogueUpdateInformationUrl"),
                        CatalogueDatabaseUpdateIndexUrl = GetSingleStringDataValue(node, "CatalogueDatabaseUpdateIndexUrl"),
                        NumberOfDownloadRetries = GetSingleIntDataValue(node, "NumberOfDownloadRetries"),
                        SuppressUserRequestMessages = GetSingleBoolDataValue(node, "SuppressUserRequestMessages"),
                        DeleteDownloadsAfterUpdate = GetSingleBoolDataValue(node, "DeleteDownloadsAfterUpdate"),
                        DeleteBackupsAfterUpdate = GetSingleBoolDataValue(node, "DeleteBackupsAfterUpdate"),
                        CloseUpdaterAutomatically = GetSingleBoolDataValue(node, "CloseUpdaterAutomatically"),
                        ErrorLogFileName = GetSingleStringDataValue(node, "ErrorLogFileName"),
                        DelayTimeBeforeUpdaterIsClosed = GetSingleIntDataValue(node, "DelayTimeBeforeUpdaterIsClosed"),
                        CatalogueUpdateLabel = GetSingleStringDataValue(node, "CatalogueUpdateLabel") + " ",
                        DownloaderClassName = GetSingleStringDataValue(node, "DownloaderClassName")
                    };
                }
            }
        }
    }
}
