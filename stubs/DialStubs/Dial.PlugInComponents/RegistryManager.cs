// Stand-in for the maker's Dial.PlugInComponents.RegistryManager, which reads a catalogue's
// registry entries (its databases and update addresses) under its setup GUID. Here the entries are a
// settings file <setup GUID>.xml in the folder named by the environment variable CATALOGUE_REGISTRY
// (default: the folder "Registry" beside the program), e.g. stubs/Registry/. Relative paths in the
// file are taken from the file's folder; relative update addresses become file:// URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Dial.PlugInComponents.RegistryManager
{
    public class RegistryManager
    {
        private readonly string _setupGuid;

        public RegistryManager(string setupGuid)
        {
            _setupGuid = setupGuid;
        }

        public RegistryCatalogueInfo GetCatalogueInfo()
        {
            string folder = Environment.GetEnvironmentVariable("CATALOGUE_REGISTRY");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registry");
            }

            folder = Path.GetFullPath(folder);
            var document = new XmlDocument();
            document.Load(Path.Combine(folder, _setupGuid + ".xml"));

            var info = new RegistryCatalogueInfo
            {
                CatalogueUpdateInfo = ToUrl(folder, document.DocumentElement.SelectSingleNode("CatalogueUpdateInfo").InnerText)
            };
            foreach (XmlElement database in document.DocumentElement.SelectNodes("Databases/Database"))
            {
                info.Databases.Add(new RegistryDatabaseInfo
                {
                    Label = database.GetAttribute("Label"),
                    DatabasePath = Path.GetFullPath(Path.Combine(folder, database.GetAttribute("DatabasePath"))),
                    DatabaseUpdateIndex = ToUrl(folder, database.GetAttribute("DatabaseUpdateIndex"))
                });
            }

            return info;
        }

        private static string ToUrl(string folder, string address)
        {
            Uri uri;
            return Uri.TryCreate(address, UriKind.Absolute, out uri) ? address : new Uri(Path.GetFullPath(Path.Combine(folder, address))).AbsoluteUri;
        }
    }

    public class RegistryCatalogueInfo
    {
        public List<RegistryDatabaseInfo> Databases { get; } = new List<RegistryDatabaseInfo>();

        /// <summary>
        /// The address of the catalogue's release information.
        /// </summary>
        public string CatalogueUpdateInfo { get; set; }
    }

    public class RegistryDatabaseInfo
    {
        public string Label { get; set; }

        /// <summary>
        /// The folder holding the database file Catalogue.dxb.
        /// </summary>
        public string DatabasePath { get; set; }

        /// <summary>
        /// The address of the database's update index.
        /// </summary>
        public string DatabaseUpdateIndex { get; set; }
    }
}
