namespace Dial.Catalogues.Updater.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Information of databases that the updater should updating
    /// </summary>
    public class DatabaseUpdateInformation
    {
        /// <summary>
        /// Gets or sets the database path.
        /// </summary>
        public string DatabasePath { get; set; }
        
        /// <summary>
        /// Gets or sets the update folder path.
        /// </summary>
        public string UpdateFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the update label.
        /// </summary>
        public string UpdateLabel { get; set; }
        
        /// <summary>
        /// Gets or sets the catalogue database update index URL.
        /// </summary>
        public string CatalogueDatabaseUpdateIndexUrl { get; set; }

        public DatabaseUpdateInformation()
        {
            // Every field starts as an empty string rather than null, so an unset value is written
            // as an empty element instead of failing when the XML is built.
            this.DatabasePath = string.Empty;
            this.UpdateFolderPath = string.Empty;
            this.UpdateLabel = string.Empty;
            this.CatalogueDatabaseUpdateIndexUrl = string.Empty;
        }
    }

    /// <summary>
    /// Information regarding the application that will be updated as well as locations of the databases that will be updated.
    /// </summary>
    public class UpdateInformation
    {
        /// <summary>
        /// Gets or sets information about the  databases that should be updated and how the update should take place.
        /// </summary>
        public IEnumerable<DatabaseUpdateInformation> DatabaseUpdateInformation { get; set; }
        
        /// <summary>
        /// Gets or sets the catalogue executable path.
        /// </summary>
        public string CatalogueExecutablePath { get; set; }

        /// <summary>
        /// Gets or sets the catalogue startup arguments.
        /// </summary>
        public string CatalogueStartupArguments { get; set; }

        /// <summary>
        /// Gets or sets the catalogue update information URL.
        /// </summary>
        public string CatalogueUpdateInformationUrl { get; set; }

        /// <summary>
        /// Gets or sets the error log path.
        /// </summary>
        public string ErrorLogPath { get; set; }

        public UpdateInformation()
        {
            // An empty list lets Create iterate without a null check; with no databases the file
            // simply holds no UpdateData elements.
            this.DatabaseUpdateInformation = new List<DatabaseUpdateInformation>();
            this.CatalogueExecutablePath = string.Empty;
            this.CatalogueUpdateInformationUrl = string.Empty;
            this.CatalogueStartupArguments = string.Empty;
            this.ErrorLogPath = string.Empty;
        }
    }
    
    /// <summary>
    /// Used to create an Update.xml from which the Updater can update databases and applications.
    /// </summary>
    public class UpdateXmlBuilder : IUpdateXmlBuilder
    {
        private readonly UpdateInformation _updateInformation;

        public int NumberOfDownloadRetries { get; set; }
        public bool SuppressUserRequestMessages { get; set; }
        public bool DeleteDownloadsAfterUpdate { get; set; }
        public bool DeleteBackupsAfterUpdate { get; set; }
        public bool CloseUpdaterAutomatically { get; set; }
        public int DelayTimeBeforeUpdaterIsClosed { get; set; }
        public string DownloaderClassName { get; set; }


        public UpdateXmlBuilder(UpdateInformation updateInformation)
        {
            // The reference is kept, not copied, so changes made to the information before Create
            // is called still appear in the file.
            this._updateInformation = updateInformation;

            // Set defaults
            this.NumberOfDownloadRetries = 3;
            this.SuppressUserRequestMessages = true;
            this.DeleteDownloadsAfterUpdate = true;
            this.DeleteBackupsAfterUpdate = true;
            this.CloseUpdaterAutomatically = true;
            // Written as a plain integer of milliseconds, so 4000 appears in the file as "4000".
            this.DelayTimeBeforeUpdaterIsClosed = 4000; // ms
            this.DownloaderClassName = "UrlmonDownloader";
        }

        /// <summary>
        /// Create an Update.xml file in the specified path from the data passed to this class.
        /// </summary>
        /// <param name="path">The path where to create the Update.xml file.</param>
        /// <exception cref="InvalidOperationException">Thrown if OwnerDocument of parent in AddToNode was null.</exception>
        public void Create(string path)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlElement rootNode = xDoc.CreateElement("Update");
            // The declaration is appended before the root so it stays the first node of the
            // document, as XML requires.
            xDoc.AppendChild(xDoc.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
            xDoc.AppendChild(rootNode);
            
            // Each database gets its own UpdateData element; the application-wide values
            // (arguments, executable, information URL) are repeated in every one.
            foreach (DatabaseUpdateInformation databaseUpdateInfo in _updateInformation.DatabaseUpdateInformation)
            {
                XmlElement updateDataNode = xDoc.CreateElement("UpdateData");
                AddToNode(updateDataNode, "CatalogueStartupArguments", _updateInformation.CatalogueStartupArguments);
                AddToNode(updateDataNode, "CatalogueDatabaseLocation", databaseUpdateInfo.DatabasePath);
                AddToNode(updateDataNode, "CatalogueUpdateLocation", databaseUpdateInfo.UpdateFolderPath);
                AddToNode(updateDataNode, "CatalogueUpdateLabel", databaseUpdateInfo.UpdateLabel);
                AddToNode(updateDataNode, "CatalogueDatabaseUpdateIndexUrl", databaseUpdateInfo.CatalogueDatabaseUpdateIndexUrl);
                AddToNode(updateDataNode, "CatalogueExecutableFilename", _updateInformation.CatalogueExecutablePath);
                AddToNode(updateDataNode, "CatalogueUpdateInformationUrl", _updateInformation.CatalogueUpdateInformationUrl);
                
                rootNode.AppendChild(updateDataNode);
            }

            // Convert.ToString of an int uses the current culture, which for plain integers gives
            // digits only, e.g. 3 becomes "3".
            AddToNode(rootNode, "NumberOfDownloadRetries", Convert.ToString(this.NumberOfDownloadRetries));
            // Booleans are written as "1" or "0" rather than "true" or "false"; the reader of this
            // file has to expect that form.
            AddToNode(rootNode, "SuppressUserRequestMessages", this.SuppressUserRequestMessages ? "1" : "0");
            AddToNode(rootNode, "DeleteDownloadsAfterUpdate", this.DeleteDownloadsAfterUpdate ? "1" : "0");
            AddToNode(rootNode, "DeleteBackupsAfterUpdate", this.DeleteBackupsAfterUpdate ? "1" : "0");
            AddToNode(rootNode, "CloseUpdaterAutomatically", this.CloseUpdaterAutomatically ? "1" : "0");
            AddToNode(rootNode, "DelayTimeBeforeUpdaterIsClosed", Convert.ToString(this.DelayTimeBeforeUpdaterIsClosed));
            AddToNode(rootNode, "ErrorLogFileName", _updateInformation.ErrorLogPath);
            AddToNode(rootNode, "DownloaderClassName", this.DownloaderClassName);
            
            // Save overwrites any existing file at the path and encodes it as UTF-8 to match the
            // declaration.
            xDoc.Save(path);
        }

        /// <summary>
        /// Add a child node with specified name and value to specified parent.
        /// </summary>
        /// <param name="parent">The parent node to contain new node as a child.</param>
        /// <param name="name">The name of the parent's new child node.</param>
        /// <param name="value">The value of the parent's new child node.</param>
        private static void AddToNode(XmlNode parent, string name, string value)
        {
            // Exception thrown if null per http://msdn.microsoft.com/en-us/library/1wxdda93.aspx
            if (parent.OwnerDocument == null)
            {
                // A node created by an XmlDocument always has an owner, so this only fires for a
                // parent that is itself a document.
                throw new InvalidOperationException("Owner document of the parent node must not be null");
            }

            XmlNode element = parent.OwnerDocument.CreateElement(name);
            // Setting InnerText escapes markup characters, so paths or URLs containing & or < come
            // out as valid XML.
            element.InnerText = value;

            parent.AppendChild(element);
        }
    }
}
