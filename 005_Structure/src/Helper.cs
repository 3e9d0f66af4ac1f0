/*
 * Static helpers for a luminaire-data tool. They build file names from a configurable pattern,
 * pick and connect to the configured database, export luminaire photometry as LDT text files,
 * filter WinForms grids by hiding rows, export CSV and import translations, shrink and resize
 * images, serialize objects in binary or SOAP form, compare version strings and convert between
 * feet and metres. Most methods are stateless and independent. Shared state is the m_CheckInfos
 * range table, which InitPropertyCheck must fill once before CheckProperties can report anything,
 * and LastOpenendWithDmsVersion, which SetDatabaseVersions fills. Connection details come from
 * ToolSettingsAccess options and DBA.DBMSType, so LumDataPath and both GenerateConnectionString
 * overloads change with the configured database kind, while exporters and importers share
 * CreateProperFileName, DetectFileEncoding, File2Bytes and Bytes2File.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Drawing;
using System.Drawing.Imaging;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using System.Runtime.InteropServices;
using Dial.Dialux.UnifiedLuminaireData;
using System.Drawing.Drawing2D;
using DBStructureComparer;
using Dial.Dialux;
using Dial.Dialux.M3DToolBox;
using Dial.Photometry;
using Dial.IO;
using Dial.Graphics;

namespace Structure
{
    /// <summary>
    /// Every member is static and shared process-wide; the static constructor only prepares the
    /// empty range table.
    /// </summary>
    public static class Helper
    {
        #region Fields (2) 

        /// <summary>
        /// Placeholder tokens that users may put into the UldFileNamePattern option, exposed
        /// through UldFileNamePatterns. The substitution methods use their own string literals, so
        /// editing this array does not change what gets replaced.
        /// </summary>
        private static readonly string[] _uldFileNamePatterns = new string[] 
        { 
            "<Manufacturer_Name>", 
            "<Article_ID>",
            "<Article_Name>",
            "<Article_Number>",
            "<Article_Identifier>"
        };

        /// <summary>
        /// Fixed list of lamp base designations returned by Sockets. The property hands out this
        /// same array instance, so an element written by any caller changes the list for every
        /// other caller.
        /// </summary>
        private static readonly string[] m_Sockets = 
            { "---","2G7", "2G8", "2G10", "2G11", "2G13", "2GX13", "A01", "A02", "A03", "B14.5", "B15d", "B15s", "B21s-4", "B22", "B22d", "B22d-3", "B24s-3", "B95",
                "BA7s", "BA9s", "BA15d", "BA15s", "BA20d", "BA20s", "BAU15s", "BAW15d", "BAX15d", "BAY15d", "BAZ15d", "BY22d", "E5.5","E10", "E11", "E12", "E14", "E16", 
                "E17", "E18", "E26", "E27", "E33", "E39", "E40", "EZ10", "Fa4", "Fa6", "Fa8", "FaX1.5", "Fc2", "G3.9", "G4", "G5", "G5.3", "G5.3-4.8", "G8.5", 
                "G9", "G13", "G6.35", "G6.35-15", "G6.35-20", "G6.35-25", "G8.5", "G9", "G9.5", "G10q", "G12", "G13", "G22", "G23", "G24d-1", "G24d-2", "G24d-3",
                "G24q-1", "G24q-2", "G24q-3", "G38", "G53", "GR8", "GR8 2p", "GR10", "GR10q 4p", "GR10q-3 4p", "GU4", "GU5.3", "GU6.5", "GU8.5", "GU9", "GU10", 
                "GU24", "GX10-q1", "GX3.5", "GX5.3", "GX6.35", "GX6.35-15", "GX6.35-25", "GX8.5", "GX9.5", "GX10", "GX12", "GX12-1", "GX16d", "GX24d-1", "GX24d-2", 
                "GX24d-3", "GX24q-1", "GX24q-2", "GX24q-3", "GX24q-4", "GX24q-5", "GX24q-6", "GX38q", "GX53", "GX53-1", "GY4","GY5.3", "GY6.35", "GY9.5", "GY16", 
                "GY17q", "GY22", "GY29.3", "GY29.3-1", "GZ4", "GZ6.35", "GZ9.5", "GZ10", "GZX9.5", "GZY9.5", "GZZ9.5", "HPL", "K12s-64", "P13.5", "P28s", "P30s", 
                "P32d", "PG12-1", "PG12-2", "PG12-3", "PGJ5", "PGJ50", "PGX12-1", "PGX12-2", "PGZ12", "PK30d", "PX26d", "PX28s", "QyY29.3", "R7s", "R7s-15", "R7s-18", 
                "R7s-24", "R17d", "R18s", "Rx7s", "S14d", "S14s", "S15d", "S15s", "S19", "S20s", "SFc10-4", "SX15s", "W4.3", "X515"
            };

        /// <summary>
        /// Lamp category codes returned by ILCOS; shared through the property in the same way as
        /// m_Sockets, with no copy made.
        /// </summary>
        private static readonly string[] m_ILCOS = new string[] 
        {"IA","IB","IN","IR","IPAR","HS","HD","HR","HM","HA","HP","FD","FS","FB","ST","SE","SC","SD","SR",
            "LS","QT","QE","QC","QR","QB","MT","ME","MC","MD","MN","MR","XX","XIR","XUV","LED"
        };

        /// <summary>
        /// Range rules keyed by property name. The static constructor creates the table empty,
        /// InitPropertyCheck fills it and CheckProperties reads it; until InitPropertyCheck runs,
        /// CheckProperties finds no rules.
        /// </summary>
        private static readonly Dictionary<string, PropertyCheckInformation> m_CheckInfos;

        #endregion Fields 

        #region Properties (5) 

        /// <summary>
        /// Number of feet in one metre (the reciprocal of 0.3048 m per foot); the double
        /// conversions divide or multiply by it.
        /// </summary>
        private const double FeetPerMeter = 3.2808398950131235;
        /// <summary>
        /// Holds the MinRequiredDMTVersion status text read by SetDatabaseVersions; it stays null
        /// until that method has run.
        /// </summary>
        public static string LastOpenendWithDmsVersion { get; set; }

        public static string DBEnumVersion { get; private set; }

        /// <summary>
        /// Returns the shared placeholder array itself, so callers see and can alter the same
        /// instance.
        /// </summary>
        public static string[] UldFileNamePatterns
        {
            get { return _uldFileNamePatterns; }
        }

        public static string[] Sockets
        {
            get { return m_Sockets; }
        }

        public static string[] ILCOS
        {
            get { return m_ILCOS; }
        }

        /// <summary>
        /// Dokumentverzeichnis Lumdata
        /// </summary>
        public static string LumDataPath
        {
            // For Access this returns a file path beside the executable; for server databases it
            // returns a connection string to the fixed LumType2 database, always with the licensee
            // prefix on the user name. Callers therefore get either a path or a connection string,
            // depending on DBA.DBMSType.
            get
            {
                try
                {
                    if (DBA.DBMSType == StructureEnums.DatabaseTypes.MicrosoftAccess)
                    {
                        return Application.StartupPath + @"\LumType2.mdb";
                    }
                    else
                    {
                        // Server, user name and password come from the same options that
                        // GenerateConnectionString(bool) uses; only the database name differs.
                        string server = (string)ToolSettingsAccess.GetOption("DBServerURL");
                        const string database = "LumType2";
                        string userName = (string)ToolSettingsAccess.GetOption("DBServerUsername");
                        string password = (string)ToolSettingsAccess.GetOption("DBServerPassword");
                        return GenerateConnectionString(server, database, userName, password,true);
                    }
                }
                catch
                {
                    // Any failure, such as a missing option or a failed licence lookup, yields an
                    // empty string instead of an exception, so callers must treat empty as
                    // unavailable.
                    return string.Empty;
                }
            }
        }

        #endregion Properties 

        #region Constructors (1) 

        static Helper()
        {
            // Created here, not at the declaration, so it exists before any static method runs; it
            // stays empty until InitPropertyCheck.
            m_CheckInfos = new Dictionary<string, PropertyCheckInformation>();
        }

        #endregion Constructors 

        #region Methods (101) 

        // Public Methods (89) 

        public static bool CreateUldFileName(Article article, out string fileName)
        {
            // The output is empty and the result false when no pattern is configured or article is
            // null; otherwise the method always returns true, even if cleaning leaves an empty
            // name.
            fileName = string.Empty;

            string fileNamePattern = ToolSettingsAccess.GetOptionSave("UldFileNamePattern", string.Empty);

            if (string.IsNullOrEmpty(fileNamePattern) || article == null)
            {
                return false;
            }

            // Each placeholder is replaced wherever it occurs, using language index 0 for name and
            // number. Example: pattern "<Manufacturer_Name>_<Article_Number>", manufacturer "Mfr",
            // number "A 100" gives "Mfr_A 100", which CreateProperFileName turns into "Mfr_A100"
            // before ".uld" is appended.
            fileNamePattern = fileNamePattern.Replace("<Manufacturer_Name>", article.Manufacturer);
            fileNamePattern = fileNamePattern.Replace("<Article_ID>", article.ID.ToString());
            fileNamePattern = fileNamePattern.Replace("<Article_Name>", article.GetName(0));
            fileNamePattern = fileNamePattern.Replace("<Article_Number>", article.GetNumber(0));
            fileNamePattern = fileNamePattern.Replace("<Article_Identifier>", article.InternalIdentifier);

            fileName = CreateProperFileName(fileNamePattern);

            // The extension check ignores case, so a result already ending in ".ULD" is not
            // extended a second time.
            if (!fileName.ToLower().EndsWith(".uld"))
            {
                fileName = string.Format("{0}.uld", fileName);
            }

            return true;
        }

        /// <summary>
        /// Uses the same UldFileNamePattern option as ULD names but fills it from a lamp geometry.
        /// The manufacturer comes from LampData when present and is empty otherwise,
        /// &lt;Article_Identifier&gt; is dropped, and ".dxlamp" is appended unless already present.
        /// Returns false when no pattern is set or lampGeometry is null.
        /// </summary>
        public static bool CreateDxLampFileName(LampGeometry lampGeometry, out string fileName)
        {
            fileName = string.Empty;

            string fileNamePattern = ToolSettingsAccess.GetOptionSave("UldFileNamePattern", string.Empty);

            if (string.IsNullOrEmpty(fileNamePattern) || lampGeometry == null)
            {
                return false;
            }

            // A missing LampData gives an empty manufacturer, so a pattern such as
            // "<Manufacturer_Name>_<Article_Name>" still produces a name, just starting with "_".
            fileNamePattern = fileNamePattern.Replace("<Manufacturer_Name>", lampGeometry.LampData != null ? lampGeometry.LampData.Manufacturer : string.Empty);
            fileNamePattern = fileNamePattern.Replace("<Article_ID>", lampGeometry.ID.ToString());
            fileNamePattern = fileNamePattern.Replace("<Article_Name>", lampGeometry.GetName(0));
            fileNamePattern = fileNamePattern.Replace("<Article_Number>", lampGeometry.GetNumber(0));
            fileNamePattern = fileNamePattern.Replace("<Article_Identifier>", string.Empty);
            // Trim removes blanks left at the ends after placeholders are emptied; inner spaces
            // are removed anyway by CreateProperFileName.
            fileNamePattern = fileNamePattern.Trim();

            fileName = CreateProperFileName(fileNamePattern);

            if (!fileName.ToLower().EndsWith(".dxlamp"))
            {
                fileName = fileName + ".dxlamp";
            }

            return true;
        }

        /// <summary>
        /// Overload that lets every exception, including "File already exists.", reach the caller.
        /// </summary>
        public static void CreateNewDatabaseFromTemplate(string pathToDxbFileToCreate, bool overwriteExistingFile)
        {
            CreateNewDatabaseFromTemplate(pathToDxbFileToCreate, overwriteExistingFile, false);
        }

        /// <summary>
        /// Creates a new dxb file from dxb resource template.
        /// </summary>
        /// <param name="pathToDxbFileToCreate">File path to create.</param>
        /// <param name="overwriteExistingFile">If the defined file already exists, it will be overwritten.</param>
        public static void CreateNewDatabaseFromTemplate(string pathToDxbFileToCreate, bool overwriteExistingFile, bool catchException)
        {
            try
            {
                // An existing file is deleted only when overwriting is allowed; otherwise an
                // IOException is raised, which the catch below swallows when catchException is
                // true.
                if (System.IO.File.Exists(pathToDxbFileToCreate))
                {
                    if (overwriteExistingFile)
                    {
                        System.IO.File.Delete(pathToDxbFileToCreate);
                    }
                    else
                    {
                        throw new IOException("File already exists.");
                    }
                }

                // Writes the embedded template database bytes to the target path through
                // FileUtilities.
                Bytes2File(FileResource.TemplateDatabase, pathToDxbFileToCreate);
            }
            catch (Exception)
            {
                // With catchException set, every failure is swallowed, so the caller cannot tell
                // whether the file was created and must check for it if that matters.
                if (!catchException)
                {
                    throw;
                }
            }
        }

        public static void InitPropertyCheck()
        {
            // Registers the range 0 to 10 for the four HeightC* properties. Dictionary.Add throws
            // ArgumentException when a name is already present, so this method must run only once
            // per process.
            PropertyCheckInformation info = new PropertyCheckInformation()
            {
                Name = "HeightC0",
                Type = typeof(System.Double),
                MinValue = 0,
                MaxValue = 10
            };

            m_CheckInfos.Add(info.Name, info);

            info = new PropertyCheckInformation()
            {
                Name = "HeightC90",
                Type = typeof(System.Double),
                MinValue = 0,
                MaxValue = 10
            };

            m_CheckInfos.Add(info.Name, info);

            info = new PropertyCheckInformation()
            {
                Name = "HeightC180",
                Type = typeof(System.Double),
                MinValue = 0,
                MaxValue = 10
            };

            m_CheckInfos.Add(info.Name, info);

            info = new PropertyCheckInformation()
            {
                Name = "HeightC270",
                Type = typeof(System.Double),
                MinValue = 0,
                MaxValue = 10
            };

            m_CheckInfos.Add(info.Name, info);
        }

        public static bool IsRecognisedImageFile(string fileName)
        {
            // Builds "*.ext" in lower case to match the form of ImageCodecInfo.FilenameExtension
            // entries; "logo.PNG" becomes "*.png". A name without an extension yields an empty
            // string, which matches no entry.
            string ext = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(ext))
            {
                ext = "*" + ext.ToLowerInvariant();
            }
            
            List<string> allSupportedExtensions = new List<string>();
            // Only encoders are consulted, so a format GDI+ can read but not write is reported as
            // not recognised.
            foreach (ImageCodecInfo imageEncoder in ImageCodecInfo.GetImageEncoders())
            {
                // Each encoder lists its extensions as one semicolon-separated string;
                // lower-casing and splitting turn that into single "*.ext" entries comparable with
                // ext.
                allSupportedExtensions.AddRange(imageEncoder.FilenameExtension.ToLowerInvariant().Split(";".ToCharArray()));
            }

            return allSupportedExtensions.Contains(ext);
        }

        /// <summary>
        /// Walks an object graph by reflection and shows a message box for every numeric property
        /// whose name has a registered range and whose value lies outside it. Reference-typed
        /// properties, strings included, are visited recursively. A null object ends that branch.
        /// </summary>
        public static void CheckProperties(object part)
        {
            if (part == null)
            {
                return;
            }

            // Only public instance properties are visited; the outer try swallows exceptions from
            // getters, so one failing property does not stop the walk over the rest.
            foreach (PropertyInfo info in part.GetType().GetProperties())
            {
                try
                {
                    if (info.PropertyType.IsValueType)
                    {
                        // A rule applies only when the property's type name equals the registered
                        // Type and is double or int. With the rules InitPropertyCheck adds, only
                        // double properties named HeightC0, HeightC90, HeightC180 and HeightC270
                        // are checked.
                        if (m_CheckInfos.ContainsKey(info.Name) && m_CheckInfos[info.Name].Type.FullName == info.PropertyType.FullName && (info.PropertyType == typeof(System.Double) || info.PropertyType == typeof(System.Int32)))
                        {
                            try
                            {
                                // Bounds are inclusive. Example: HeightC90 = 12.5 is greater than
                                // MaxValue 10 and shows "<part>: Value HeightC90 > maximum", where
                                // the prefix is part.ToString(). A value of exactly 10 passes
                                // silently.
                                if ((double)info.GetValue(part, null) < m_CheckInfos[info.Name].MinValue)
                                {
                                    MessageBox.Show(String.Concat(part, ": Value ", info.Name, " < minimum"));
                                }

                                if ((double)info.GetValue(part, null) > m_CheckInfos[info.Name].MaxValue)
                                {
                                    MessageBox.Show(String.Concat(part, ": Value ", info.Name, " > maximum"));
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // Any property that is not a value type is descended into, so nested parts
                        // are checked with the same rules.
                        CheckProperties(info.GetValue(part, null));
                    }
                }
                catch
                {
                }
            }
        }

        public static void SetDatabaseVersions()
        {
            // Opens the database named by the DBPath option only to read the MinRequiredDMTVersion
            // status into LastOpenendWithDmsVersion, then closes it again.
            DBA dba = new DBA((string)ToolSettingsAccess.GetOption("DBPath"));
            dba.OpenDBConnection();
            LastOpenendWithDmsVersion = dba.GetDatabaseStatus("MinRequiredDMTVersion", false);
            dba.CloseDBConnection();
        }

        public static bool CheckRegionAssignments(string dbPath)
        {
            DBA dba = new DBA(dbPath);
            try
            {
                // The connection is opened inside the try, and the finally closes it on every
                // path, including the early return true.
                dba.OpenDBConnection();

                // Looks for any node of type 33 linked under a parent other than ID 3; the method
                // only cares whether such a row exists.
                string query = @"SELECT DISTINCT Node.ID FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID 
                                                WHERE (((Node.NodeTypeID)=33) AND (Not (NodeLink.ParentID)=3));";

                DataTable tbl = dba.ExecuteDBQuery(query);

                // True as soon as the query returns at least one row; a null table, an empty
                // result and any query exception all give false.
                if (tbl != null && tbl.Rows != null && tbl.Rows.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                dba.CloseDBConnection();
            }

            return false;
        }

        [Obsolete("Use DatabaseStructureUpdater.UpdateDatabase(string pathToDatabaseToUpdate) instead.")]

        public static DBStructureComparer.CompareResult CheckAndUpdateDBStructure(string pathCurrentDB)
        {
            // Maps the updater's boolean onto CompareResult: Updated on success and ErrorFlag on
            // failure, so callers of this older signature keep working.
            DatabaseStructureUpdater updater = new DatabaseStructureUpdater();
            if (!updater.UpdateDatabase(pathCurrentDB))
            {
                return CompareResult.ErrorFlag;
            }

            return CompareResult.Updated;
        }

        public static string GenerateConnectionString(string server, string database, string userName, string password, bool addUserPrefix)
        {
            if (addUserPrefix)
            {
                // With addUserPrefix, the licensee name from the LicenseKey option is upper-cased
                // and put before the user name with "_"; licensee "abc" and user "reader" give
                // "ABC_reader".
                userName = ToolLicense.GetLicensee((string)ToolSettingsAccess.GetOption("LicenseKey")).ToUpper() + "_" + userName;
            }

            string connectionString = string.Empty;
            // PostgreSQL uses the fixed port 5432 with pooling enabled; user name and password are
            // embedded as given.
            if (DBA.DBMSType == StructureEnums.DatabaseTypes.PostgreSQL)
            {
                connectionString = "User ID=" + userName
                      + ";Password=" + password
                      + ";Host=" + server
                      + ";Port=5432;Database=" + database
                      + "; Pooling=true;";
            }

            // SQL Server uses integrated Windows authentication, so user name and password,
            // prefixed or not, are not used. Any DBMS type other than these two returns an empty
            // string.
            if (DBA.DBMSType == StructureEnums.DatabaseTypes.MicrosoftSQLServer)
            {
                connectionString = "Server=" + server
                      + ";Database=" + database
                      + ";Trusted_Connection=True;";
            }

            return connectionString;
        }

        public static string GenerateConnectionString(bool addUserPrefix)
        {
            // For the two server engines, the four DBServer* options feed the overload above.
            if (DBA.DBMSType == StructureEnums.DatabaseTypes.PostgreSQL || DBA.DBMSType == StructureEnums.DatabaseTypes.MicrosoftSQLServer)
            {
                string server = (string)ToolSettingsAccess.GetOption("DBServerURL");
                string database = (string)ToolSettingsAccess.GetOption("DBServerDB");
                string userName = (string)ToolSettingsAccess.GetOption("DBServerUsername");
                string password = (string)ToolSettingsAccess.GetOption("DBServerPassword");
                return GenerateConnectionString(server, database, userName, password, addUserPrefix);
            }
            else
            {
                // For every other engine, such as Access, the DBPath option is returned unchanged,
                // so the result is then a file path rather than a connection string.
                return ((string)ToolSettingsAccess.GetOption("DBPath"));
            }
        }

        public static DialogResult ShowUpdateNeededMessage(string minRequiredVersion)
        {
            // The version text is only inserted into the message; nothing is compared here.
            return MessageBox.Show(string.Format("You need at least version {0} to use this database", minRequiredVersion));
        }

        /// <summary>
        /// Repariert einen Dateinamen gemäß Windows-Standards
        /// </summary>
        public static string CreateProperFileName(string fileName)
        {
            // Dateiname entsprechend der Windows-Standards anpassen!
            var newFileName = new StringBuilder(fileName);

            // Whitelist of ASCII letters, digits and ". - _ +"; every other character, including
            // spaces and path separators, is dropped later.
            string allowedChars = "1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz.-_+";

            var escapeReplacements = new Dictionary<string, string>();

            // German umlauts, ß and ° are spelled out before filtering so they survive as ASCII
            // instead of vanishing. Example: "Lüfter 90°/A" becomes "Luefter 90deg/A" here and
            // then "Luefter90degA" after filtering.
            escapeReplacements.Add("ä", "ae");
            escapeReplacements.Add("ö", "oe");
            escapeReplacements.Add("ü", "ue");
            escapeReplacements.Add("Ä", "Ae");
            escapeReplacements.Add("Ö", "Oe");
            escapeReplacements.Add("Ü", "Ue");
            escapeReplacements.Add("ß", "ss");
            escapeReplacements.Add("°", "deg");

            // The replacement targets share no characters with their results, so the order in
            // which the dictionary yields them does not affect the outcome.
            foreach (string search in escapeReplacements.Keys)
            {
                newFileName.Replace(search, escapeReplacements[search]);
            }

            var sb = new StringBuilder();
            var memory = new char[newFileName.Length];
            newFileName.CopyTo(0, memory, 0, newFileName.Length);
            foreach (char c in memory)
            {
                // Characters are kept in their original order; an input made only of disallowed
                // characters gives an empty string.
                if (allowedChars.Contains(c.ToString()))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// schreibt die L/N-Dateien in das angegebene Verzeichnis
        /// </summary>
        public static int ExportLDT(Article luminaire, int langID, string directory, string manufName)
        {
            // Writes .ldt text files for the luminaire into directory and returns how many were
            // written. Every LEO of every data item is considered, and three independent passes
            // may each write files for the same LEO. The first uses the surface's own LDC, the
            // second writes one file per lamp that brings its own photometry, and the third writes
            // one file per equipment that has photometry. Each pass copies the source LDT text,
            // overwrites header entries with the luminaire's name, number, dimensions in
            // millimetres and lamp sets, and saves it as ASCII, replacing any file of the same
            // name.
            int fileCount = 0;

            // Without data items nothing is written and 0 is returned.
            List<DataItem> dataItems = ULDEngine.GetDataItems(luminaire);
            if (dataItems.Count > 0)
            {
                bool needsRotation = false;
                // needsRotation is set when the mounting node's DialuxMountingType is 4 or 64. It
                // makes the dimension logic below compare Z instead of X against Y and report X as
                // the height.
                if (luminaire.MountingNode != null)
                {
                    if (luminaire.MountingNode.DialuxMountingType == 4 || luminaire.MountingNode.DialuxMountingType == 64)
                    {
                        needsRotation = true;
                    }
                }

                foreach (DataItem dataItem in dataItems)
                {
                    foreach (LEO leo in dataItem.LEOList)
                    {
                        // allowExport becomes true when the main lamp data or any optional one
                        // either has no lamp photometry of its own or belongs to equipment that
                        // may not override photometry. It lets the first pass run even when the
                        // surface allows lamp override.
                        bool allowExport = false;
                        if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null)
                        {
                            if (leo.LampData.Lamp.PhotometryFile == null || !leo.LampData.Equip.LampCanOverridePhotometry)
                            {
                                allowExport = true;
                            }
                        }
                        // Optional lamp data are only examined while no reason to export has been
                        // found; the first qualifying entry ends the search.
                        if (leo.LampDataOptionals != null && !allowExport)
                        {
                            foreach (LampData lo in leo.LampDataOptionals)
                            {
                                if (lo != null)
                                {
                                    if (lo.Lamp.PhotometryFile == null || !lo.Equip.LampCanOverridePhotometry)
                                    {
                                        allowExport = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // A LEO without a light-emitting surface or without an LDC produces no
                        // files in any pass.
                        if (leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
                        {
                            // Exactly one lamp
                            #region one lamp
                            if (leo.LightEmittingSurface.LDC.FileName.ToLower().EndsWith(".ldt") && (!leo.LightEmittingSurface.LampCanOverridePhotometry || allowExport))
                            {
                                // The LDC bytes are read as ASCII and split on normalised line
                                // endings, so list entry i is line i+1 of the LDT file. For
                                // example, entry 8 is the ninth line, the luminaire name.
                                byte[] ldc = leo.LightEmittingSurface.LDC.BinaryContent;
                                ArrayList lines = new ArrayList(Encoding.ASCII.GetString(ldc).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));

                                // Zeile 1 Hersteller Lampe
                                lines[0] = manufName ?? string.Empty;

                                // Zeile 9 Bezeichnung der Leuchte
                                lines[8] = luminaire.GetName(langID);

                                // Zeile 10 Artikelnummer Leuchte
                                lines[9] = luminaire.GetNumber(langID);

                                // Zeile 11 Register und Artikelnummer Lampe
                                lines[10] = CreateProperFileName(luminaire.InternalIdentifier + "-" + leo.LightEmittingSurface.ID);

                                // The luminaire length is the larger of Y and X, or of Y and Z
                                // when rotated, and ties stay on Y. Example without rotation:
                                // X=1.2, Y=0.3, Z=0.1 gives length 1.2 along "X", width candidate
                                // 0.3 and, below, height 0.1.
                                double max = dataItem.Geo.SizeY;
                                double FirstFallbackSize = dataItem.Geo.SizeX;
                                string direction = "Y";
                                if (!needsRotation)
                                {
                                    // FirstFallbackSize is the other horizontal size, used as the
                                    // width when the length moves to X.
                                    if (dataItem.Geo.SizeX > max)
                                    {
                                        max = dataItem.Geo.SizeX;
                                        FirstFallbackSize = dataItem.Geo.SizeY;
                                        direction = "X";
                                    }
                                }
                                else
                                {
                                    // With rotation, X is not a length candidate; Z competes with
                                    // Y, and Y becomes the width when Z wins.
                                    if (dataItem.Geo.SizeZ > max)
                                    {
                                        max = dataItem.Geo.SizeZ;
                                        FirstFallbackSize = dataItem.Geo.SizeY;
                                        direction = "Z";
                                    }
                                }

                                if (max != 0)
                                {
                                    // Sizes are metres written as whole millimetres, so 1.2
                                    // becomes "1200". A zero size leaves the value already in the
                                    // source file in this pass.
                                    lines[12] = (max * 1000).ToString("0");
                                }

                                // Only square, triangular and hexagonal cases get a width; every
                                // other shape gets "0" in entry 13.
                                if (dataItem.Geo.Shape3D == (int)Shape3D.Square || dataItem.Geo.Shape3D == (int)Shape3D.Triangle || dataItem.Geo.Shape3D == (int)Shape3D.Hexagonal)
                                {
                                    if (FirstFallbackSize != 0)
                                    {
                                        lines[13] = (FirstFallbackSize * 1000).ToString("0");
                                    }
                                }
                                else
                                {
                                    lines[13] = "0";
                                }
                                // The height entry takes Z normally and X for the rotated mounting
                                // types; a zero again keeps the source value.
                                if (!needsRotation)
                                {
                                    if (dataItem.Geo.SizeZ != 0)
                                    {
                                        lines[14] = (dataItem.Geo.SizeZ * 1000).ToString("0");
                                    }
                                }
                                else
                                {
                                    if (dataItem.Geo.SizeX != 0)
                                    {
                                        lines[14] = (dataItem.Geo.SizeX * 1000).ToString("0");
                                    }
                                }

                                // The luminous-area length prefers the surface's Y when the
                                // luminaire length ran along Y. Otherwise it takes the first
                                // non-zero of X and Z; if all are zero, the source value stays.
                                if (direction == "Y" && leo.LightEmittingSurface.SizeY != 0)
                                {
                                    lines[15] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                }
                                else if (leo.LightEmittingSurface.SizeX != 0)
                                {
                                    lines[15] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                }
                                else if (leo.LightEmittingSurface.SizeZ != 0)
                                {
                                    lines[15] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                }

                                // For Shape2D 1, the luminous-area width takes X when the length
                                // ran along Y and X is non-zero, Z when X is zero, and otherwise
                                // Y, falling back to Z. Any other shape writes "0".
                                if (leo.LightEmittingSurface.Shape2D == 1)
                                {
                                    if (direction == "Y" && leo.LightEmittingSurface.SizeX != 0)
                                    {
                                        lines[16] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeX == 0)
                                    {
                                        lines[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeY != 0)
                                    {
                                        lines[16] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeZ != 0)
                                    {
                                        lines[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                    }
                                }
                                else
                                {
                                    lines[16] = "0"; // converter fills in
                                }

                                // Zeile 18 C0 Koordinaten Lampe 
                                // Zeile 19 C90 Koordinaten Lampe
                                // Zeile 20 C180 Koordinaten Lampe
                                // Zeile 21 C270 Koordinaten Lampe
                                if (leo.LightEmittingSurface.CHeights != null)
                                {
                                    // Luminous-area heights at C0, C90, C180 and C270 are written
                                    // in millimetres; when the surface has no CHeights, all four
                                    // become "0".
                                    lines[17] = (leo.LightEmittingSurface.HeightC0 * 1000).ToString("0");
                                    lines[18] = (leo.LightEmittingSurface.HeightC90 * 1000).ToString("0");
                                    lines[19] = (leo.LightEmittingSurface.HeightC180 * 1000).ToString("0");
                                    lines[20] = (leo.LightEmittingSurface.HeightC270 * 1000).ToString("0");
                                }
                                else
                                {
                                    lines[17] = "0"; // converter fills in
                                    lines[18] = "0"; // converter fills in
                                    lines[19] = "0"; // converter fills in
                                    lines[20] = "0"; // converter fills in
                                }

                                // Zeile 26 Anzahl Lampentypen in Leuchte
                                int oldItemCount = Convert.ToInt32(((string)lines[25]).Trim());

                                // Zeile 27 Anzahl Lampe Nr 1, Zeile 28 Art Lampe Nr 1
                                // Zeile 29 Lm Lampe Nr 1, Zeile 30 Farbe Lampe Nr 1
                                // Zeile 31 Farbkennzahl Lampe Nr 1, Zeile 32 Leistung Lampe Nr 1
                                // Zeile 33 Anzahl Lampe Nr 2...
                                lines.RemoveRange(25 + 1, oldItemCount * 6);

                                // Entry 25 holds the number of lamp sets, and each set fills the
                                // following six entries, so the old sets were removed before new
                                // ones are built. A source with 2 sets loses entries 26 to 37. The
                                // new sets come from the main and optional lamp data that have no
                                // overriding photometry of their own.
                                List<LampData> lampDatas = new List<LampData>();

                                if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null)
                                {
                                    if (leo.LampData.Lamp.PhotometryFile == null || !leo.LampData.Equip.LampCanOverridePhotometry)
                                    {
                                        lampDatas.Add(leo.LampData);
                                    }
                                }
                                // Optional lamp data use the same qualification as the main one; a
                                // null entry is skipped.
                                if (leo.LampDataOptionals != null)
                                {
                                    foreach (LampData lo in leo.LampDataOptionals)
                                    {
                                        if (lo != null)
                                        {
                                            if (lo.Lamp.PhotometryFile == null || !lo.Equip.LampCanOverridePhotometry)
                                            {
                                                lampDatas.Add(lo);
                                            }
                                        }
                                    }
                                }

                                // The set count is written first. Each set is then inserted at
                                // entries 26 to 31, pushing earlier sets down, so the file lists
                                // the sets in reverse order of lampDatas. Each set holds lamp
                                // count, lamp name, total flux, colour, colour index and total
                                // load.
                                lines[25] = lampDatas.Count.ToString("0");
                                foreach (LampData lampData in lampDatas)
                                {
                                    lines.Insert(25 + 1, lampData.Equip.NoLamps.ToString("0"));
                                    lines.Insert(25 + 2, lampData.Lamp.GetName(langID));
                                    // Total flux = correction factor × number of lamps × flux of
                                    // one lamp; 0.9 × 2 × 1000 gives "1800".
                                    lines.Insert(25 + 3, (lampData.Equip.FluxCorrectionFactor * lampData.Equip.NoLamps * lampData.Lamp.LampData.Flux).ToString("0"));
                                    lines.Insert(25 + 4, lampData.Lamp.GetLampColor(langID));
                                    lines.Insert(25 + 5, lampData.Lamp.LampData.ColorIndex.ToString("0"));
                                    lines.Insert(25 + 6, lampData.Equip.TotalLoad.ToString("0"));
                                }

                                // The file name is the cleaned "<InternalIdentifier>-<surface ID>"
                                // plus ".ldt". ASCII encoding writes every non-ASCII character,
                                // for example an umlaut in a name, as "?".
                                System.IO.File.WriteAllLines(directory + "\\" + CreateProperFileName(luminaire.InternalIdentifier + "-" + leo.LightEmittingSurface.ID) + ".ldt", (string[])lines.ToArray(Type.GetType("System.String")), Encoding.ASCII);
                                fileCount++;
                            }
                            #endregion one lamp

                            // 1 lamp but photometry file defined for LampData
                            #region 1 lamp but photometry file defined for LampData
                            {
                                // Second pass: one file per lamp data whose own lamp photometry is
                                // an LDT that may override the surface. This requires equipment
                                // and surface to allow override and the equipment to have no
                                // photometry file of its own, because that case belongs to the
                                // third pass.
                                List<LampData> lampDatas = new List<LampData>();
                                if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null && leo.LampData.Lamp.PhotometryFile != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LampData.Lamp.PhotometryFile.FileName.ToLower().EndsWith(".ldt") && leo.LightEmittingSurface.LampCanOverridePhotometry && leo.LampData.Equip.PhotometryFile == null)
                                {
                                    lampDatas.Add(leo.LampData);
                                }
                                if (leo.LampDataOptionals != null)
                                {
                                    foreach (LampData lo in leo.LampDataOptionals)
                                    {
                                        // The same rule for optional lamp data; unlike the first
                                        // pass, their Lamp and Equip must be non-null here.
                                        if (lo != null && lo.Lamp.PhotometryFile != null && lo.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry && lo.Lamp.PhotometryFile.FileName.ToLower().EndsWith(".ldt") && lo.Equip.PhotometryFile == null)
                                        {
                                            lampDatas.Add(lo);
                                        }
                                    }
                                }
                                foreach (LampData lampData in lampDatas)
                                {
                                    byte[] ldc = lampData.Lamp.PhotometryFile.BinaryContent;
                                    // The lamp's own LDT is the template. Unlike the first pass,
                                    // the manufacturer line is kept, and zero sizes are written as
                                    // "0" instead of keeping the source values.
                                    ArrayList lines = new ArrayList(Encoding.ASCII.GetString(ldc).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));

                                    // Zeile 9 Bezeichnung der Leuchte
                                    lines[8] = luminaire.GetName(langID);

                                    // Zeile 10 Artikelnummer Leuchte
                                    lines[9] = luminaire.GetNumber(langID);

                                    // Zeile 11 Register und Artikelnummer Lampe
                                    lines[10] = CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Lamp.ID);


                                    // sec plays the role of FirstFallbackSize in the first pass,
                                    // with the same axis choice.
                                    double max = dataItem.Geo.SizeY;
                                    double sec = dataItem.Geo.SizeX;
                                    string direction = "Y";
                                    if (!needsRotation)
                                    {
                                        if (dataItem.Geo.SizeX > max)
                                        {
                                            max = dataItem.Geo.SizeX;
                                            sec = dataItem.Geo.SizeY;
                                            direction = "X";
                                        }
                                    }
                                    else
                                    {
                                        if (dataItem.Geo.SizeZ > max)
                                        {
                                            max = dataItem.Geo.SizeZ;
                                            sec = dataItem.Geo.SizeY;
                                            direction = "Z";
                                        }
                                    }

                                    // Written without a zero check, so a zero length becomes "0"
                                    // rather than leaving the template value.
                                    lines[12] = (max * 1000).ToString("0");
                                    if (dataItem.Geo.Shape3D == (int)Shape3D.Square || dataItem.Geo.Shape3D == (int)Shape3D.Triangle || dataItem.Geo.Shape3D == (int)Shape3D.Hexagonal)
                                    {
                                        lines[13] = (sec * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        lines[13] = "0";
                                    }

                                    if (!needsRotation)
                                    {
                                        lines[14] = (dataItem.Geo.SizeZ * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        lines[14] = (dataItem.Geo.SizeX * 1000).ToString("0");
                                    }

                                    // Same luminous-area choice as the first pass, except the
                                    // final fallback writes Z even when it is zero.
                                    if (direction == "Y" && leo.LightEmittingSurface.SizeY != 0)
                                    {
                                        lines[15] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                    }
                                    else if (leo.LightEmittingSurface.SizeX != 0)
                                    {
                                        lines[15] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        lines[15] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                    }

                                    if (leo.LightEmittingSurface.Shape2D == 1)
                                    {
                                        if (direction == "Y" && leo.LightEmittingSurface.SizeX != 0)
                                        {
                                            lines[16] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                        }
                                        else if (leo.LightEmittingSurface.SizeX == 0)
                                        {
                                            lines[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                        }
                                        else if (leo.LightEmittingSurface.SizeY != 0)
                                        {
                                            lines[16] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            lines[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                        }
                                    }
                                    else
                                    {
                                        lines[16] = "0"; // converter fills in
                                    }

                                    if (leo.LightEmittingSurface.CHeights != null)
                                    {
                                        lines[17] = (leo.LightEmittingSurface.HeightC0 * 1000).ToString("0");
                                        lines[18] = (leo.LightEmittingSurface.HeightC90 * 1000).ToString("0");
                                        lines[19] = (leo.LightEmittingSurface.HeightC180 * 1000).ToString("0");
                                        lines[20] = (leo.LightEmittingSurface.HeightC270 * 1000).ToString("0");
                                    }
                                    else
                                    {
                                        lines[17] = "0"; // converter fills in
                                        lines[18] = "0"; // converter fills in
                                        lines[19] = "0"; // converter fills in
                                        lines[20] = "0"; // converter fills in
                                    }

                                    int oldItemCount = Convert.ToInt32(((string)lines[25]).Trim());
                                    lines.RemoveRange(25 + 1, oldItemCount * 6);
                                    // The lamp-set block is replaced by exactly one set describing
                                    // this lamp, whatever the template contained.
                                    lines[25] = "1";
                                    lines.Insert(25 + 1, lampData.Equip.NoLamps.ToString("0"));
                                    lines.Insert(25 + 2, lampData.Lamp.GetName(langID));
                                    lines.Insert(25 + 3, (lampData.Equip.FluxCorrectionFactor * lampData.Equip.NoLamps * lampData.Lamp.LampData.Flux).ToString("0"));
                                    lines.Insert(25 + 4, lampData.Lamp.GetLampColor(langID));
                                    lines.Insert(25 + 5, lampData.Lamp.LampData.ColorIndex.ToString("0"));
                                    lines.Insert(25 + 6, lampData.Equip.TotalLoad.ToString("0"));
                                    // Named after the lamp ID, so two LEOs that use the same lamp
                                    // write the same file name and the later one replaces the
                                    // earlier file while both are counted.
                                    System.IO.File.WriteAllLines(directory + "\\" + CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Lamp.ID) + ".ldt", (string[])lines.ToArray(Type.GetType("System.String")), Encoding.ASCII);
                                    fileCount++;
                                }
                            }
                            #endregion 1 lamp but photometry file defined for LampData

                            // more than 1 lamp in one LEO
                            #region more than 1 lamp in one LEO
                            {
                                List<LampData> lampDatas = new List<LampData>();
                                // Third pass: lamp data whose equipment has its own LDT
                                // photometry, with override allowed by both equipment and surface,
                                // are collected. One file per equipment is written from that
                                // photometry.
                                if (leo.LampData != null && leo.LampData.Lamp != null && leo.LampData.Equip != null && leo.LampData.Equip.PhotometryFile != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LampData.Equip.PhotometryFile.FileName.ToLower().EndsWith(".ldt") && leo.LightEmittingSurface.LampCanOverridePhotometry)
                                {
                                    lampDatas.Add(leo.LampData);
                                }
                                if (leo.LampDataOptionals != null)
                                {
                                    foreach (LampData lo in leo.LampDataOptionals)
                                    {
                                        if (lo != null && lo.Equip.PhotometryFile != null && lo.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry && lo.Equip.PhotometryFile.FileName.ToLower().EndsWith(".ldt"))
                                        {
                                            lampDatas.Add(lo);
                                        }
                                    }
                                }

                                // combined maps each equipment ID to the distinct lamp geometries
                                // used with it. Lamp data (E7, L1), (E7, L2), (E7, L1) give E7 →
                                // [L1, L2].
                                Dictionary<int, List<LampGeometry>> combined = new Dictionary<int, List<LampGeometry>>();
                                foreach (LampData lo in lampDatas)
                                {
                                    if (combined.ContainsKey(lo.Equip.ID))
                                    {
                                        if (combined[lo.Equip.ID] != null)
                                        {
                                            if (!combined[lo.Equip.ID].Contains(lo.Lamp))
                                            {
                                                combined[lo.Equip.ID].Add(lo.Lamp);
                                            }
                                        }
                                        else
                                        {
                                            combined[lo.Equip.ID] = new List<LampGeometry>();
                                            combined[lo.Equip.ID].Add(lo.Lamp);
                                        }
                                    }
                                    else
                                    {
                                        List<LampGeometry> geos = new List<LampGeometry>();
                                        geos.Add(lo.Lamp);
                                        combined.Add(lo.Equip.ID, geos);
                                    }
                                }

                                // writtenEquips ensures that an equipment appearing in several
                                // lamp data entries produces only one file.
                                List<int> writtenEquips = new List<int>();

                                foreach (LampData lampData in lampDatas)
                                {
                                    if (!writtenEquips.Contains(lampData.Equip.ID))
                                    {
                                        // The equipment's photometry is the template; header
                                        // handling matches the second pass.
                                        byte[] ldc = lampData.Equip.PhotometryFile.BinaryContent;
                                        ArrayList lines = new ArrayList(Encoding.ASCII.GetString(ldc).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));

                                        // Zeile 9 Bezeichnung der Leuchte
                                        lines[8] = luminaire.GetName(langID);

                                        // Zeile 10 Artikelnummer Leuchte
                                        lines[9] = luminaire.GetNumber(langID);

                                        // Zeile 11 Register und Artikelnummer Lampe
                                        lines[10] = CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Equip.ID);


                                        double max = dataItem.Geo.SizeY;
                                        double FirstFallbackSize = dataItem.Geo.SizeX;
                                        string direction = "Y";

                                        if (!needsRotation)
                                        {
                                            if (dataItem.Geo.SizeX > max)
                                            {
                                                max = dataItem.Geo.SizeX;
                                                FirstFallbackSize = dataItem.Geo.SizeY;
                                                direction = "X";
                                            }
                                        }
                                        else
                                        {
                                            if (dataItem.Geo.SizeZ > max)
                                            {
                                                max = dataItem.Geo.SizeZ;
                                                FirstFallbackSize = dataItem.Geo.SizeY;
                                                direction = "Z";
                                            }
                                        }


                                        lines[12] = (max * 1000).ToString("0");
                                        if (dataItem.Geo.Shape3D == (int)Shape3D.Square || dataItem.Geo.Shape3D == (int)Shape3D.Triangle || dataItem.Geo.Shape3D == (int)Shape3D.Hexagonal)
                                        {
                                            lines[13] = (FirstFallbackSize * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            lines[13] = "0";
                                        }

                                        if (!needsRotation)
                                        {
                                            lines[14] = (dataItem.Geo.SizeZ * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            lines[14] = (dataItem.Geo.SizeX * 1000).ToString("0");
                                        }


                                        if (direction == "Y" && leo.LightEmittingSurface.SizeY != 0)
                                        {
                                            lines[15] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                        }
                                        else if (leo.LightEmittingSurface.SizeX != 0)
                                        {
                                            lines[15] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            lines[15] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                        }

                                        if (leo.LightEmittingSurface.Shape2D == 1)
                                        {
                                            if (direction == "Y" && leo.LightEmittingSurface.SizeX != 0)
                                            {
                                                lines[16] = (leo.LightEmittingSurface.SizeX * 1000).ToString("0");
                                            }
                                            else if (leo.LightEmittingSurface.SizeX == 0)
                                            {
                                                lines[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                            }
                                            else if (leo.LightEmittingSurface.SizeY != 0)
                                            {
                                                lines[16] = (leo.LightEmittingSurface.SizeY * 1000).ToString("0");
                                            }
                                            else
                                            {
                                                lines[16] = (leo.LightEmittingSurface.SizeZ * 1000).ToString("0");
                                            }
                                        }
                                        else
                                        {
                                            lines[16] = "0"; // converter fills in
                                        }

                                        if (leo.LightEmittingSurface.CHeights != null)
                                        {
                                            lines[17] = (leo.LightEmittingSurface.HeightC0 * 1000).ToString("0");
                                            lines[18] = (leo.LightEmittingSurface.HeightC90 * 1000).ToString("0");
                                            lines[19] = (leo.LightEmittingSurface.HeightC180 * 1000).ToString("0");
                                            lines[20] = (leo.LightEmittingSurface.HeightC270 * 1000).ToString("0");
                                        }
                                        else
                                        {
                                            lines[17] = "0"; // converter fills in
                                            lines[18] = "0"; // converter fills in
                                            lines[19] = "0"; // converter fills in
                                            lines[20] = "0"; // converter fills in
                                        }

                                        int oldItemCount = Convert.ToInt32(((string)lines[25]).Trim());
                                        lines.RemoveRange(25 + 1, oldItemCount * 6);

                                        if (combined.ContainsKey(lampData.Equip.ID))
                                        {
                                            // One lamp set is written per distinct lamp. Each uses
                                            // this lamp data's lamp count, correction factor and
                                            // load, together with that lamp's own name, flux,
                                            // colour and colour index, and the sets appear in
                                            // reverse order as in the first pass.
                                            lines[25] = combined[lampData.Equip.ID].Count.ToString("0");
                                            foreach (LampGeometry geo in combined[lampData.Equip.ID])
                                            {
                                                lines.Insert(25 + 1, lampData.Equip.NoLamps.ToString("0"));
                                                lines.Insert(25 + 2, geo.GetName(langID));
                                                lines.Insert(25 + 3, (lampData.Equip.FluxCorrectionFactor * lampData.Equip.NoLamps * geo.LampData.Flux).ToString("0"));
                                                lines.Insert(25 + 4, geo.GetLampColor(langID));
                                                lines.Insert(25 + 5, geo.LampData.ColorIndex.ToString("0"));
                                                lines.Insert(25 + 6, lampData.Equip.TotalLoad.ToString("0"));
                                            }

                                            // Named "<InternalIdentifier>-<equipment ID>.ldt", so
                                            // equipment and lamp IDs share the same naming scheme
                                            // as surface IDs.
                                            System.IO.File.WriteAllLines(directory + "\\" + CreateProperFileName(luminaire.InternalIdentifier + "-" + lampData.Equip.ID) + ".ldt", (string[])lines.ToArray(Type.GetType("System.String")), Encoding.ASCII);
                                            fileCount++;
                                            writtenEquips.Add(lampData.Equip.ID);
                                        }
                                    }
                                }
                            }
                            #endregion more than 1 lamp in one LEO
                        }
                    }
                }
            }
            // The count sums the files of all three passes, including files that replaced one
            // written earlier in the same run.
            return fileCount;
        }

        /// <summary>
        /// Resize a Picture
        /// </summary>
        /// <param name="source">Image to Resize</param>
        /// <param name="DestinationWidth">max Width</param>
        /// <param name="DestinationHeight">max Height</param>
        /// <returns>size of the retuned image will be equal or smaller as the input size values.</returns>
        public static System.Drawing.Bitmap ResizeBitmap(System.Drawing.Bitmap source, int DestinationWidth, int DestinationHeight, System.Drawing.Drawing2D.InterpolationMode interpolMode)
        {
            // new image will only held resized image
            System.Drawing.Bitmap imgResized = new System.Drawing.Bitmap(DestinationWidth, DestinationHeight);
            // A null source returns a blank bitmap of the requested size rather than null, so
            // callers always receive an image they must dispose.
            if (source == null)
            {
                return imgResized;
            }

            // preserver Exif-/metadata of images
            if (source.RawFormat == System.Drawing.Imaging.ImageFormat.Jpeg)
            {
                // For JPEG sources, every property item (EXIF metadata) is copied onto the new
                // bitmap before drawing.
                foreach (System.Drawing.Imaging.PropertyItem pi in source.PropertyItems)
                {
                    imgResized.SetPropertyItem(pi);
                }
            }

            // needed to redraw image
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(imgResized))
            {
                // The whole source rectangle is stretched onto the whole target, so the aspect
                // ratio is not kept. A 400×300 source drawn into 100×100 is squeezed four times
                // horizontally but only three times vertically.
                graphics.InterpolationMode = interpolMode;

                // draw image on graphic surface
                graphics.DrawImage(source, new System.Drawing.Rectangle(0,0,DestinationWidth, DestinationHeight),
                    new System.Drawing.Rectangle(0, 0, source.Width, source.Height), System.Drawing.GraphicsUnit.Pixel);
            }

            return imgResized;
        }

        public static void ResetFilter(DataGridView dGV)
        {
            // Makes every row visible again, undoing the hide-only filter methods; a null or empty
            // grid is left untouched. The grid needs a Parent and a DataSource because both
            // binding contexts are indexed with it.
            if (dGV != null && dGV.Rows.Count > 0)
            {
                dGV.SuspendLayout();
                // Binding is suspended on the parent's and the grid's context for the same data
                // source, and layout is suspended, so the row changes do not each trigger a
                // refresh. The resume calls below undo this in reverse order.
                dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
                dGV.BindingContext[dGV.DataSource].SuspendBinding();

                foreach (DataGridViewRow dGVR in dGV.Rows)
                {
                    try
                    {
                        // Rows that reject the change are skipped by the empty catch; the loop
                        // goes on with the next row.
                        dGVR.Visible = true;
                    }
                    catch { }
                }

                dGV.BindingContext[dGV.DataSource].ResumeBinding();
                dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
                dGV.ResumeLayout();
            }
        }

        /// <summary>
        /// Hides visible rows whose cell in column criteriaColIndex does not match value, either as
        /// a substring (contains) or as the whole text, optionally ignoring case through ToLower.
        /// Filters only hide rows and never show them, so consecutive calls combine as AND;
        /// ResetFilter shows all rows again. An empty value changes nothing. Cells are read with
        /// ToString, so a null cell Value throws, while DBNull compares as empty text.
        /// </summary>
        public static void FilterGrid(string value, int criteriaColIndex, DataGridView dGV, bool contains, bool casesensitive)
        {
            // Check if filter criteria is set
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            // Example: value "LED", contains=true, casesensitive=false keeps "Led panel" and hides
            // "Spot"; with contains=false, only a cell reading "led" in any case stays.
            if (!casesensitive)
            {
                foreach (DataGridViewRow dGVR in dGV.Rows)
                {
                    if (dGVR.Visible)
                    {
                        if (contains)
                        {
                            if (!dGVR.Cells[criteriaColIndex].Value.ToString().ToLower().Contains(value.ToLower()))
                            {
                                try
                                {
                                    // The try covers only the Visible assignment; a row WinForms
                                    // refuses to hide stays visible, and the loop continues.
                                    dGVR.Visible = false;
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            if (dGVR.Cells[criteriaColIndex].Value.ToString().ToLower() != value.ToLower())
                            {
                                try
                                {
                                    dGVR.Visible = false;
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (DataGridViewRow dGVR in dGV.Rows)
                {
                    if (dGVR.Visible)
                    {
                        if (contains)
                        {
                            if (!dGVR.Cells[criteriaColIndex].Value.ToString().Contains(value))
                            {
                                try
                                {
                                    dGVR.Visible = false;
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            if (dGVR.Cells[criteriaColIndex].Value.ToString() != value)
                            {
                                try
                                {
                                    dGVR.Visible = false;
                                }
                                catch { }
                            }
                        }
                    }
                }
            }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout();
        }

        /// <summary>
        /// Keeps visible rows whose cell, converted with Convert.ToInt32, is contained in values,
        /// and hides all others. A null cell converts to 0, and an empty values list hides every
        /// visible row.
        /// </summary>
        public static void FilterGrid(List<int> values, int criteriaColIndex, DataGridView dGV)
        {
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            foreach (DataGridViewRow dGVR in dGV.Rows)
            {
                // Rows already hidden are not converted or tested again, so earlier filters stay
                // in effect.
                if (dGVR.Visible && !values.Contains(Convert.ToInt32(dGVR.Cells[criteriaColIndex].Value)))
                {
                    try
                    {
                        dGVR.Visible = false;
                    }
                    catch { }
                }
            }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout();
        }

        /// <summary>
        /// Applies several (text, column) criteria at once with AND logic. A row is hidden at the
        /// first criterion it fails, and the break skips the remaining ones. Criteria with empty
        /// text are ignored, and contains and casesensitive apply to all of them as in FilterGrid.
        /// Like the other filters, this only hides rows.
        /// </summary>
        public static void FilterGridExtended(List<KeyValuePair<string, int>> filterCrits, DataGridView dGV, bool contains, bool casesensitive)
        {
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            if (!casesensitive)
            {
                foreach (DataGridViewRow dGVR in dGV.Rows)
                {
                    if (dGVR.Visible)
                    {
                        // Example: criteria ("lamp", 2) and ("", 4) test only column 2, because
                        // the empty text is skipped.
                        foreach (KeyValuePair<string, int> filterCrit in filterCrits)
                        {
                            // Check if filter criteria is set
                            if (!string.IsNullOrEmpty(filterCrit.Key))
                            {
                                string value = filterCrit.Key;
                                int criteriaColIndex = filterCrit.Value;

                                if (contains)
                                {
                                    if (!dGVR.Cells[criteriaColIndex].Value.ToString().ToLower().Contains(value.ToLower()))
                                    {
                                        try
                                        {
                                            // If the assignment throws, the break is skipped too,
                                            // so the remaining criteria are still evaluated for
                                            // that row.
                                            dGVR.Visible = false;
                                            break;
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    if (dGVR.Cells[criteriaColIndex].Value.ToString().ToLower() != value.ToLower())
                                    {
                                        try
                                        {
                                            dGVR.Visible = false;
                                            break;
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (DataGridViewRow dGVR in dGV.Rows)
                {
                    if (dGVR.Visible)
                    {
                        foreach (KeyValuePair<string, int> filterCrit in filterCrits)
                        {
                            // Check if filter criteria is set
                            if (!string.IsNullOrEmpty(filterCrit.Key))
                            {
                                string value = filterCrit.Key;
                                int criteriaColIndex = filterCrit.Value;

                                if (contains)
                                {
                                    if (!dGVR.Cells[criteriaColIndex].Value.ToString().Contains(value))
                                    {
                                        try
                                        {
                                            dGVR.Visible = false;
                                            break;
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    if (dGVR.Cells[criteriaColIndex].Value.ToString() != value)
                                    {
                                        try
                                        {
                                            dGVR.Visible = false;
                                            break;
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout(true);
        }

        /// <summary>
        /// Each pair is a status flag and a sign. A negative value hides rows having all bits of
        /// the flag, a positive value hides rows lacking any of them, and zero ignores the flag.
        /// Example: cell 5 (bits 1 and 4) is hidden by (4, -1) and by (2, +1), and stays visible
        /// with (1, +1) alone. Rows whose status cell is DBNull are left alone.
        /// </summary>
        public static void FilterGridByStatus(List<KeyValuePair<StructureEnums.ArticleStatus, int>> status, int statusColIndex, DataGridView dGV)
        {
            dGV.SuspendLayout();
            dGV.Parent.BindingContext[dGV.DataSource].SuspendBinding();
            dGV.BindingContext[dGV.DataSource].SuspendBinding();

            foreach (DataGridViewRow dGVR in dGV.Rows)
            {
                if (dGVR.Cells[statusColIndex].Value != DBNull.Value && dGVR.Visible)
                {
                    // The cell is read as a 64-bit bit set, so status flags may use any bit up to
                    // 63.
                    ulong value = Convert.ToUInt64(dGVR.Cells[statusColIndex].Value);
                    foreach (KeyValuePair<StructureEnums.ArticleStatus, int> stateValue in status)
                    {
                        if (stateValue.Value < 0 && (value & (ulong)stateValue.Key) == (ulong)stateValue.Key)
                        {
                            try
                            {
                                dGVR.Visible = false;
                                // continue only moves on to the next flag, so later flags are
                                // still tested on a row already hidden; that has no further
                                // effect, since rows are only ever hidden here.
                                continue;
                            }
                            catch { }
                        }
                        if (stateValue.Value > 0 && (value & (ulong)stateValue.Key) != (ulong)stateValue.Key)
                        {
                            try
                            {
                                dGVR.Visible = false;
                            }
                            catch { }
                        }
                    }
                }
            }

            dGV.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.Parent.BindingContext[dGV.DataSource].ResumeBinding();
            dGV.ResumeLayout(true);

        }

        /// <summary>
        /// Writes dataTable to fileName as semicolon-separated, fully quoted UTF-8 text, with a
        /// header row of column captions. Cells must be int, string or DBNull; any other type fails
        /// the string cast. Values longer than 250 characters are replaced by language-dependent
        /// text from the database at dataBaseFile, looked up by the row's first column and by the
        /// column caption read as an integer, so those captions must be numeric.
        /// </summary>
        public static void ExportCSV(string fileName, DataTable dataTable, string dataBaseFile, bool useBOM)
        {
            DBA dba = new DBA(dataBaseFile);

            List<string> lines = new List<string>();

            // Captions
            string line = string.Empty;

            foreach (DataColumn col in dataTable.Columns)
            {
                // Captions escape embedded quotes by doubling them, whereas data values below turn
                // quotes into apostrophes.
                line += "\"" + col.Caption.Replace("\"", "\"\"") + "\";";
            }

            // TrimEnd removes the separator after the last field; captions ID and Name give
            // "ID";"Name" with each caption quoted.
            line = line.TrimEnd(';');

            lines.Add(line);

            // One connection serves all long-value lookups of the export and is closed after the
            // last row.
            dba.OpenDBConnection();

            // write data
            foreach (DataRow row in dataTable.Rows)
            {
                line = string.Empty;

                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    string value;
                    // Integers are written with the current culture's default formatting; DBNull
                    // becomes an empty quoted field.
                    if (row[i] is int)
                    {
                        value = ((int)row[i]).ToString();
                    }
                    else if (row[i] is System.DBNull)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        value = (string)row[i] ?? string.Empty;
                    }

                    if (value.Length > 250)
                    {
                        // The first column must hold an int, since the cast is unchecked; when the
                        // lookup returns null content, the long value read from the table is kept.
                        string temp = dba.GetLanguageDependentInformation((int)row[0], Convert.ToInt32(dataTable.Columns[i].Caption), false).Content;
                        if (temp != null)
                        {
                            value = temp;
                        }
                    }

                    // Quotes inside values become apostrophes, so the quoted fields never contain
                    // a quote that would end them early.
                    value = value.Replace("\"", "'");

                    line += "\"" + value + "\";";
                }

                line = line.TrimEnd(';');

                lines.Add(line);
            }

            dba.CloseDBConnection();

            StringBuilder document = new StringBuilder();

            foreach (string l in lines)
            {
                document.AppendLine(l);
            }

            // new UTF8Encoding() emits no byte order mark by itself, so the three BOM bytes are
            // added by hand when useBOM is set.
            UTF8Encoding utf = new UTF8Encoding();

            List<byte> content = new List<byte>();

            if (useBOM)
            {
                content.AddRange(new byte[] { 0xEF, 0xBB, 0xBF });
            }

            content.AddRange(utf.GetBytes(document.ToString()));

            // Lines end with Environment.NewLine from AppendLine, so the file also ends with a
            // line break.
            Bytes2File(content.ToArray(), fileName);
        }

        public static Image ResizeImage(Image source, int width, int height)
        {
            // Scaling is left to the graphics library; this helper adds nothing besides the call.
            return Dial.Graphics.Imaging.ScaleImage(source, width, height);
        }

        public static void ResizeImageToSave(long maximumFileSize, long minimumQuality, ref File file)
        {
            // Shrinks an image file's content to at most maximumFileSize bytes by re-encoding it
            // as JPEG, then replaces BinaryContent and makes the name end in ".jpg". Content that
            // is already small enough is left untouched, format included. minimumQuality is the
            // lowest JPEG quality used, on the 0–100 encoder scale.
            if (file == null || file.BinaryContent == null)
            {
                return;
            }

            byte[] sourceData = file.BinaryContent;

            if (sourceData.Length > maximumFileSize)
            {
                long quality = 100;
                MemoryStream str;
                Image img;
                MemoryStream ms2 = new MemoryStream(sourceData);
                img = Image.FromStream(ms2);
                str = new MemoryStream();
                EncoderParameters encoderParams = new EncoderParameters(1);
                // A trial encoding at minimumQuality decides the strategy. If even the lowest
                // quality is too big, only downscaling can help; otherwise lowering quality alone
                // is enough.
                encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, minimumQuality);
                img.Save(str, GetEncoderInfo("image/jpeg"), encoderParams);
                byte[] data = str.ToArray();
                // Quality path: encode at 100, then re-encode one quality step lower per iteration
                // until the data fits or minimumQuality is reached. With a 200 000-byte limit and
                // minimum 60, a photo of 400 000 bytes at quality 100 is re-encoded at falling
                // quality until it drops below the limit.
                if (data.Length < maximumFileSize)
                {
                    str = new MemoryStream();
                    encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    img.Save(str, GetEncoderInfo("image/jpeg"), encoderParams);
                    data = str.ToArray();

                    while (data.Length > maximumFileSize
                        && quality > minimumQuality)
                    {
                        str = new MemoryStream();
                        encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality--);
                        img.Save(str, GetEncoderInfo("image/jpeg"), encoderParams);
                        data = str.ToArray();
                    }
                }
                else
                {
                    // Scaling path: quality stays at minimumQuality while width and height shrink
                    // by 10 % per iteration, truncated to whole pixels, e.g. 2000×1500 → 1800×1350
                    // → 1620×1215. Each step resizes the previous result.
                    quality = minimumQuality;
                    int newWidth = img.Width;
                    int newHeight = img.Height;
                    Image cloneImg = (Image)img.Clone();

                    while (data.Length > maximumFileSize)
                    {
                        str = new MemoryStream();
                        newWidth = (int)(newWidth * 0.9);
                        newHeight = (int)(newHeight * 0.9);

                        img = ResizeImage(img, newWidth, newHeight);

                        encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                        img.Save(str, GetEncoderInfo("image/jpeg"), encoderParams);
                        data = str.ToArray();
                    }
                    str = new MemoryStream();
                    // The final image is scaled once from the untouched clone to the last size
                    // found, so the blur of repeated resampling does not reach the stored result.
                    img = ResizeImage(cloneImg, newWidth, newHeight);
                    encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    img.Save(str, GetEncoderInfo("image/jpeg"), encoderParams);
                    data = str.ToArray();
                }

                // The streams and the final image are released here; the stored content is the
                // byte copy taken with ToArray.
                ms2.Dispose();
                str.Dispose();
                img.Dispose();

                file.BinaryContent = data;

                // rename file
                if (!string.IsNullOrEmpty(file.FileName))
                {
                    // The suffix is appended, not swapped, so "plan.png" becomes "plan.png.jpg";
                    // the check ignores case, and an empty name stays empty.
                    if (!file.FileName.ToLower().EndsWith(".jpg"))
                    {
                        file.FileName = file.FileName + ".jpg";
                    }
                }
            }
        }

        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Returns the first installed encoder whose MIME type matches exactly, such as
            // "image/jpeg", or null when none does.
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                {
                    return encoders[i];
                }
            }

            return null;
        }

        public static bool ParseToDouble(string text, out double value)
        {
            bool succsess = true;

            try
            {
                // Accepts comma or dot as decimal separator by turning commas into dots and
                // parsing with the invariant culture, so "3,5" gives 3.5. Any failure, null text
                // included, gives 0 and false instead of an exception.
                value = double.Parse(text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                value = 0;
                succsess = false;
            }

            return succsess;
        }

        public static bool DetectFileEncoding(string filepath, out Encoding enc)
        {
            // Picks a text encoding by comparing the first four bytes with a fixed set of
            // signatures, each mapped to an encoding in the branches below; a match returns true.
            // Unmatched content gives Encoding.Default and false. Bytes missing from a file
            // shorter than four bytes stay zero for the comparison, and a missing file throws from
            // the FileStream constructor.
            bool succsess = true;

            using (FileStream file = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (file.CanSeek)
                {
                    // The buffer starts zeroed, and the return value of Read is not checked, so
                    // the tests always look at four bytes.
                    byte[] bom = new byte[4]; // Get the byte-order mark, if there is one
                    file.Read(bom, 0, 4);

                    // Analyze the BOM
                    if (bom[0] == 0x00 && bom[1] == 0x00 && bom[2] == 0x00 && bom[3] == 0x00) { enc = Encoding.UTF7; } //UTF-7 null bytes (?)
                    else if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) { enc = Encoding.UTF8; } //UTF-8
                    else if (bom[0] == 0x2d && bom[1] == 0x20 && bom[2] == 0xc3 && bom[3] == 0xb6) { enc = Encoding.UTF8; } // UTF-8
                    else if (bom[0] == 0x22 && bom[1] == 0x49 && bom[2] == 0x44 && bom[3] == 0x22) { enc = Encoding.UTF8; } // UTF-8
                    else if (bom[0] == 0x22 && bom[1] == 0xef && bom[2] == 0xbb && bom[3] == 0xbf) { enc = Encoding.UTF8; } // UTF-8
                    else if (bom[0] == 0x49 && bom[1] == 0x44 && bom[2] == 0x09 && bom[3] == 0x4c) { enc = Encoding.UTF7; }
                    else if (bom[0] == 0xfe && bom[1] == 0xff && bom[2] == 0x00 && bom[3] == 0x22) { enc = Encoding.BigEndianUnicode; }
                    else if (bom[0] == 0xff && bom[1] == 0xfe && bom[2] == 0x22 && bom[3] == 0x00) { enc = Encoding.Unicode; }
                    else { enc = Encoding.Default; succsess = false; }

                    file.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    // Streams that cannot seek are not inspected at all; they get the system
                    // default encoding and false.
                    enc = Encoding.Default;
                    succsess = false;
                }
            }

            return succsess;
        }

        public static List<TranslationChange> ImportCSV(string fileName, DataTable dataTable, bool useUTF8, bool overwriteExistingTexts)
        {
            // Merges translations from a CSV file into dataTable and returns the cells that
            // changed. Field separators outside quotes are first replaced by this marker, and the
            // text is then split with it, so commas, tabs or semicolons inside quoted text
            // survive. Table columns from index 6 onward are matched to CSV columns by header
            // name. Data rows are matched on article ID (field 0) and setting ID (field 3) against
            // table columns 0 and 3.
            string splitchar = "<SPLIT>";

            Encoding encoding = Encoding.UTF8;

            if (!useUTF8)
            {
                // When UTF-8 is not forced, DetectFileEncoding chooses the encoding; its success
                // flag is ignored, so unmatched files are decoded with the system default.
                DetectFileEncoding(fileName, out encoding);
            }

            StringBuilder temp = new StringBuilder(encoding.GetString(File2Bytes(fileName)).Replace("\r\n", "\n").Replace("\r", "\n"));

            // Quote character and delimiter are each chosen once per file, from their first
            // occurrence, and then used for the whole text.
            bool quoteOpen = false;
            char deli = '\0';
            char quote = '\0';

            // replaces delimiters outside of quotes by the split marker
            for (int i = 0; i < temp.Length; i++)
            {
                if (quote == '\0')
                {
                    // The first " or ' anywhere in the text becomes the quote character; an
                    // apostrophe that appears before any double quote therefore takes that role.
                    if (temp[i] == '"' || temp[i] == '\'')
                    {
                        quote = temp[i];
                    }
                }

                if (deli == '\0')
                {
                    // The first ";", tab, "," or space seen anywhere, even inside quotes, becomes
                    // the delimiter; a file beginning "ID";"Name" uses ";".
                    if (temp[i] == ';' || temp[i] == '\t' || temp[i] == ',' || temp[i] == ' ')
                    {
                        deli = temp[i];
                    }
                }

                // Every quote character toggles the in-quote state, so a doubled quote inside a
                // field toggles twice and leaves the state unchanged.
                if (temp[i] == quote)
                {
                    quoteOpen = !quoteOpen;
                }

                if (temp[i] == '\n')
                {
                    if (quoteOpen)
                    {
                        // Newlines inside a quoted field are marked as "\r", so the later split on
                        // "\n" keeps multi-line texts in one record; they become "\r\n" again when
                        // stored.
                        temp[i] = '\r';
                    }
                }

                if (temp[i] == deli && !quoteOpen)
                {
                    // remove delimiter and persist splitter
                    temp.Remove(i, 1);
                    temp.Insert(i, splitchar);
                    // Moves the index into the inserted seven-character marker; together with the
                    // loop increment, the marker text, which holds no quote or delimiter, is
                    // passed over.
                    i = i + 5;
                }
            }

            string[] lines = temp.ToString().Split(new string[] { "\n" }, StringSplitOptions.None);
            string[] headers = lines[0].Split(new string[] { splitchar }, StringSplitOptions.None);

            Dictionary<string, int> usedLanguagesInCSV = new Dictionary<string, int>();

            for (int i = 0; i < headers.Length; i++)
            {
                usedLanguagesInCSV.Add(headers[i].Trim('"'), i);
            }

            List<TranslationChange> changes = new List<TranslationChange>();

            for (int row = 0; row < dataTable.Rows.Count; row++)
            {
                // Columns 0 to 5 hold keys and other data and are never written; only string or
                // DBNull cells take part, with DBNull read as empty text.
                for (int col = 6; col < dataTable.Columns.Count; col++)
                {
                    object value = dataTable.Rows[row][col];
                    if (value is System.DBNull || value is string)
                    {
                        if (value == DBNull.Value)
                        {
                            value = string.Empty;
                        }

                        // Without overwriteExistingTexts, only empty cells are filled, so existing
                        // translations are kept.
                        if (string.IsNullOrEmpty((string)value) || overwriteExistingTexts) // check if existing text shall be overwritten
                        {
                            int articleId = (int)dataTable.Rows[row][0];
                            int settingId = (int)dataTable.Rows[row][3];

                            // Each cell scans all CSV lines for its key pair, so the work grows
                            // with rows × columns × lines. The first matching line decides, and
                            // the break after it ends the scan.
                            for (int line = 1; line < lines.Length; line++)
                            {
                                if (!string.IsNullOrEmpty(lines[line].Trim()))
                                {
                                    string[] records = lines[line].Split(new string[] { splitchar }, StringSplitOptions.None);
                                    // remove quotes
                                    records[0] = records[0].Trim('"');
                                    // The first four fields must exist; fields 0, 1 and 3 must be
                                    // integers, or the Convert calls below throw.
                                    records[1] = records[1].Trim('"');
                                    records[2] = records[2].Trim('"');
                                    records[3] = records[3].Trim('"');

                                    // Resizing to the table's column count pads missing trailing
                                    // fields with null, so a short record yields null values
                                    // instead of index errors.
                                    Array.Resize<string>(ref records, dataTable.Columns.Count);

                                    if (Convert.ToInt32(records[0]) == articleId && Convert.ToInt32(records[3]) == settingId)
                                    {
                                        // A CSV without this language column, or a read-only table
                                        // column, ends the search for this cell without any
                                        // change.
                                        if (!usedLanguagesInCSV.ContainsKey(dataTable.Columns[col].ColumnName) || dataTable.Columns[col].ReadOnly)
                                        {
                                            break;
                                        }

                                        // save first value
                                        string oldValue = null;
                                        if (dataTable.Rows[row][col] != DBNull.Value)
                                        {
                                            oldValue = (string)dataTable.Rows[row][col];
                                        }

                                        // change value
                                        string newValue = records[usedLanguagesInCSV[dataTable.Columns[col].ColumnName]];
                                        // An empty or quote-only CSV value never overwrites
                                        // existing text, so a blank field cannot erase a
                                        // translation.
                                        if (newValue != null && (newValue.Replace("\r", "\r\n").Trim('"') != string.Empty))
                                        {
                                            dataTable.Rows[row][col] = newValue.Replace("\r", "\r\n").Trim('"');
                                        }

                                        // save second value
                                        string changedValue = dataTable.Rows[row][col] == DBNull.Value ? null : (string)dataTable.Rows[row][col];

                                        // save to changelist if changed
                                        if (oldValue != changedValue)
                                        {
                                            // The change record stores the column name as an
                                            // integer, so language columns must have numeric
                                            // names; field 1 is stored as an integer and field 2
                                            // as text.
                                            changes.Add(new TranslationChange(articleId, Convert.ToInt32(dataTable.Columns[col].ColumnName), Convert.ToInt32(records[1]), settingId, oldValue, changedValue, "changed", records[2]));
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return changes;
        }

        public static Point GetControlLocationInScreen(Control c)
        {
            // Adds the Location of the control and of every ancestor; a control without a parent
            // returns its own Location. Example: a button at (10,20) in a panel at (5,5) in a form
            // at (100,100) gives (115,125).
            Point p = c.Location;

            if (c.Parent != null)
            {
                p = GetControlLocationInScreen(c.Parent);
                p.X += c.Location.X;
                p.Y += c.Location.Y;
            }

            return p;
        }

        public static void FillPictureBox(PictureBox picBox, Image image)
        {
            // The previous image is treated as owned by the box and disposed after the swap, so
            // the box never paints a disposed image and callers must not keep using the old one.
            if (picBox.Image == null)
            {
                picBox.Image = image;
            }
            else
            {
                Image oldImage = picBox.Image;
                picBox.Image = image;
                oldImage.Dispose();
            }
        }

        public static string ShortenString(string input, int maxLength)
        {
            // Cuts the text to at most maxLength characters: ("abcdef", 3) gives "abc". A null
            // input throws.
            return input.Length > maxLength ? input.Substring(0, maxLength) : input;
        }

        public static System.Drawing.Bitmap ResizeBitmap(System.Drawing.Bitmap source, int DestinationWidth, int DestinationHeight)
        {
            // Uses HighQualityBicubic interpolation for the resize.
            return ResizeBitmap(source, DestinationWidth, DestinationHeight, System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
        }

        public static void Serialize(object obj, string fileName)
        {
            // The file is created or truncated before serializing, so a serialization failure,
            // which is swallowed, leaves an empty or partial file, and the caller is not told.
            IFormatter formatter = new BinaryFormatter();

            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    formatter.Serialize(stream, obj);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void SerializeSOAP(object obj, string fileName)
        {
            // Same behaviour as Serialize, but with the SOAP formatter.
            IFormatter formatter = new SoapFormatter();

            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    formatter.Serialize(stream, obj);
                }
                catch (Exception)
                {
                }
            }
        }

        public static bool GetSizesFromLdcData(byte[] binaryFileContent, out GeometricUtilities.Vector3D caseSize, out GeometricUtilities.Vector3D leoSize)
        {
            double caseSizeX, caseSizeY, caseSizeZ, leoSizeX, leoSizeY, leoSizeZ;
            // Wraps the six-double overload into case and LEO size vectors; on failure, both
            // vectors are zero and the result is false.
            bool success = GetSizesFromLdcData(binaryFileContent, out caseSizeX, out caseSizeY, out caseSizeZ, out leoSizeX, out leoSizeY, out leoSizeZ);
            caseSize = new GeometricUtilities.Vector3D(caseSizeX, caseSizeY, caseSizeZ);
            leoSize = new GeometricUtilities.Vector3D(leoSizeX, leoSizeY, leoSizeZ);
            return success;
        }

        public static bool GetSizesFromLdcData(byte[] binaryFileContent, out double caseSizeX, out double caseSizeY, out double caseSizeZ, out double leoSizeX, out double leoSizeY, out double leoSizeZ)
        {
            // The COM ULD creator parses the LDC bytes, passed as an object so they can be
            // marshalled by reference. Any failure, including the creator itself failing to start,
            // returns false with all sizes zero.
            ULDCreator uldCreator = new ULDCreatorClass();
            try
            {
                Object bytearrayObj = binaryFileContent;

                Product uldProduct = (Product)uldCreator.CreateFromSafearray(ref bytearrayObj);

                return GetSizesFromLdcData(uldProduct, out caseSizeX, out caseSizeY, out caseSizeZ, out leoSizeX, out leoSizeY, out leoSizeZ);
            }
            catch (Exception)
            {
                caseSizeX = 0;
                caseSizeY = 0;
                caseSizeZ = 0;
                leoSizeX = 0;
                leoSizeY = 0;
                leoSizeZ = 0;

                return false;
            }
        }

        public static bool GetSizesFromLdcData(string ldcPath, out double caseSizeX, out double caseSizeY, out double caseSizeZ, out double leoSizeX, out double leoSizeY, out double leoSizeZ)
        {
            // Same as the byte overload, but the COM creator reads the LDC from the given path.
            ULDCreator uldCreator = new ULDCreatorClass();

            try
            {
                Product uldProduct = (Product)uldCreator.CreateFromFile(ldcPath);

                return GetSizesFromLdcData(uldProduct, out caseSizeX, out caseSizeY, out caseSizeZ, out leoSizeX, out leoSizeY, out leoSizeZ);
            }
            catch (Exception)
            {
                caseSizeX = 0;
                caseSizeY = 0;
                caseSizeZ = 0;
                leoSizeX = 0;
                leoSizeY = 0;
                leoSizeZ = 0;

                return false;
            }
        }

        private static bool GetSizesFromLdcData(Product uldProduct, out double caseSizeX, out double caseSizeY, out double caseSizeZ, out double leoSizeX, out double leoSizeY, out double leoSizeZ)
        {
            bool success;

            try
            {
                // Only the first data item and its first light-emitting object are read. Any COM
                // error, such as a product without data items, zeroes all outputs and returns
                // false.
                IDataItem dataItem = uldProduct.get_DataItem(0);

                caseSizeX = dataItem.Size.m_X;
                caseSizeY = dataItem.Size.m_Y;
                caseSizeZ = dataItem.Size.m_Z;

                ILightEmittingObj3 leo = (ILightEmittingObj3)dataItem.get_LightEmittingObj(0);

                leoSizeX = leo.Size.m_X;
                leoSizeY = leo.Size.m_Y;
                leoSizeZ = leo.Size.m_Z;
                success = true;
            }
            catch (Exception)
            {
                caseSizeX = 0;
                caseSizeY = 0;
                caseSizeZ = 0;
                leoSizeX = 0;
                leoSizeY = 0;
                leoSizeZ = 0;
                success = false;
            }

            return success;
        }

        public static object CloneObject(object obj)
        {
            object clone;
            // Deep copy by a BinaryFormatter round trip in memory. Every object in the graph must
            // be serializable, and serialization errors reach the caller.
            using (MemoryStream pipe = new MemoryStream())
            {
                IFormatter formatter = new BinaryFormatter();

                formatter.Serialize(pipe, obj);
                // The stream is rewound so deserialization reads what was just written.
                pipe.Position = 0;
                clone = formatter.Deserialize(pipe);
                pipe.Close();
            }
            return clone;
        }

        public static object DeserializeSOAP(string fileName)
        {
            object obj = null;

            // Reads a SOAP-serialized object from a file. A SerializationException is shown in a
            // message box and gives null, while I/O errors such as a missing file reach the
            // caller.
            using (Stream stream = new FileStream(fileName, FileMode.Open))
            {
                try
                {
                    IFormatter formatter = new SoapFormatter();
                    // ToCurrentAssemblySerializationBinder takes part in resolving the type names
                    // stored in the data while the object is rebuilt.
                    formatter.Binder = new ToCurrentAssemblySerializationBinder();
                    obj = formatter.Deserialize(stream);
                }
                catch (SerializationException exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }

            return obj;
        }

        public static object DeserializeSOAP(MemoryStream stream)
        {
            object obj = null;

            // Silent variant: a SerializationException gives null without a message. Reading
            // starts at the stream's current position, and the stream is left open for the caller.
            try
            {
                IFormatter formatter = new SoapFormatter();
                formatter.Binder = new ToCurrentAssemblySerializationBinder();
                obj = formatter.Deserialize(stream);
            }
            catch (SerializationException)
            {
            }

            return obj;
        }

        public static object DeserializeSOAP(byte[] input)
        {
            // Wraps the bytes in a MemoryStream that is disposed once deserialization has
            // finished.
            using (System.IO.MemoryStream memStrem = new System.IO.MemoryStream(input))
            {
                return DeserializeSOAP(memStrem);
            }
        }

        public static void SetDropdownWidth(ComboBox comBox, int width)
        {
            comBox.DropDownWidth = width;
        }

        public static void SetDropdownWidth(ComboBox comBox)
        {
            // Sizes the drop-down to the widest item text, adds room for a vertical scroll bar
            // when there are more items than MaxDropDownItems, and never makes it narrower than
            // the box. Example: box 120 px, widest item 180 px, 30 items with 8 visible and a 17
            // px scroll bar gives 197 px. Errors are ignored and leave the width unchanged.
            try
            {
                int scrollbarwidth = 0;
                if (comBox.Items.Count > comBox.MaxDropDownItems)
                {
                    scrollbarwidth = SystemInformation.VerticalScrollBarWidth;
                }

                int width = 0;
                foreach (object obj in comBox.Items)
                {
                    // Items are measured as displayed through GetItemText, so DisplayMember
                    // formatting is taken into account.
                    SizeF size = TextRenderer.MeasureText(comBox.GetItemText(obj), comBox.Font);

                    if (size.Width > width) width = (int)size.Width;
                }

                if (width < comBox.Width - scrollbarwidth)
                {
                    comBox.DropDownWidth = comBox.Width;
                }
                else
                {
                    comBox.DropDownWidth = width + scrollbarwidth;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Nur die Letzten Items bei DIALux-MountingModes sind gültig, da im "alten" (3.0) System
        /// nur diese Items berücksichtigt werden. Die vorherigen werden gelöscht.
        /// </summary>
        public static void FilterDialuxMountingTypes(List<Item> inputList)
        {
            // Removes items whose Tag is an int[] with Auto or Components as its first element.
            // Every Tag must be an int[] with at least one element, or the cast throws.
            List<Item> toBeRemoved = new List<Item>();

            for (int i = 0; i < inputList.Count; i++)
            {
                if (((int[])inputList[i].Tag)[0] == (int)DialuxMountingType.Auto || ((int[])inputList[i].Tag)[0] == (int)DialuxMountingType.Components)
                {
                    toBeRemoved.Add(inputList[i]);
                }
            }

            // Matches are collected first and removed afterwards, because removing while indexing
            // forward would skip the item after each removal.
            foreach (Item item in toBeRemoved)
            {
                inputList.Remove(item);
            }
        }

        /// <summary>
        /// Nur die Letzten Items bei DIALux-MountingModes sind gültig, da im "alten" (3.0) System
        /// nur diese Items berücksichtigt werden. Die vorherigen werden gelöscht.
        /// </summary>
        public static void FilterDialuxMountingTypes2(List<Item> inputList)
        {
            List<Item> toBeRemoved = new List<Item>();

            // Same two-step removal, but tested on the item's Key, and None is removed as well.
            for (int i = 0; i < inputList.Count; i++)
            {
                if (inputList[i].Key == (int)DialuxMountingType.None || inputList[i].Key == (int)DialuxMountingType.Auto || inputList[i].Key == (int)DialuxMountingType.Components)
                {
                    toBeRemoved.Add(inputList[i]);
                }
            }

            foreach (Item item in toBeRemoved)
            {
                inputList.Remove(item);
            }
        }

        public static object Deserialize(string fileName)
        {
            object obj = null;

            // A missing file gives null. Deserialization uses
            // ToCurrentAssemblySerializationBinder; a SerializationException also gives null,
            // while other errors such as a locked file reach the caller.
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }

            using (Stream stream = new FileStream(fileName, FileMode.Open))
            {
                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new ToCurrentAssemblySerializationBinder();

                    obj = formatter.Deserialize(stream);
                }
                catch (SerializationException)
                {
                }
            }

            return obj;
        }

        public static object Deserialize(byte[] fileContent)
        {
            object obj = null;

            // Same as the file overload but from bytes; a null array throws from the MemoryStream
            // constructor, outside the try.
            using (MemoryStream stream = new MemoryStream(fileContent))
            {
                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new ToCurrentAssemblySerializationBinder();

                    obj = formatter.Deserialize(stream);
                }
                catch (SerializationException)
                {
                }
            }

            return obj;
        }

        public static int[] GetVersionArray(string versionString)
        {
            int currentIndex;
            int firstIndex = 0;
            int[] versionNumbers = new int[4];

            if (string.IsNullOrWhiteSpace(versionString))
            {
                return versionNumbers;
            }

            for (int i = 0; i < versionNumbers.Length; i++)
            {
                // The first three parts end at the next dot and the fourth at the end of the
                // string. With fewer than three dots, IndexOf returns -1 and Substring throws;
                // with more, the fourth part contains a dot and Convert.ToInt32 rejects it.
                if (i != versionNumbers.Length - 1)
                {
                    currentIndex = versionString.IndexOf('.', firstIndex);
                }
                else
                {
                    currentIndex = versionString.Length;
                }

                string temp = versionString.Substring(firstIndex, currentIndex - firstIndex);
                versionNumbers[i] = Convert.ToInt32(temp);

                // The next part starts just after the dot that ended this one.
                firstIndex = currentIndex + 1;
            }

            return versionNumbers;
        }

        public static bool IsSecondVersionBigger(string firstVersion, string secondVersion)
        {
            try
            {
                int[] currentVersionArray = GetVersionArray(firstVersion);
                int[] minRequiredVersionArray = GetVersionArray(secondVersion);

                for (int i = 0; i < currentVersionArray.Length; i++)
                {
                    if (minRequiredVersionArray[i] > currentVersionArray[i]) // need update
                    {
                        return true;
                    }
                    if (minRequiredVersionArray[i] < currentVersionArray[i]) // don't need update
                    {
                        return false;
                    }
                }

                return false;
            }
            catch (Exception exc)
            {
                // Parse errors from GetVersionArray are wrapped in a general Exception with the
                // original as inner exception.
                throw new Exception("Unable to get Version numbers", exc);
            }
        }

        public static bool HasMinRequiredVersion(string minRequiredVersion)
        {
            try
            {
                int[] minRequiredVersionArray = GetVersionArray(minRequiredVersion);
                int[] currentVersionArray = GetVersionArray(Application.ProductVersion);

                for (int i = 0; i < minRequiredVersionArray.Length; i++)
                {
                    if (currentVersionArray[i] > minRequiredVersionArray[i]) // don't need update
                    {
                        return true;
                    }
                    if (currentVersionArray[i] < minRequiredVersionArray[i]) // need update
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                throw new Exception("Unable to get Version numbers", exc);
            }
        }

        public static byte[] File2Bytes(string fileName)
        {
            // File reading is left to FileUtilities; errors such as a missing file reach the
            // caller.
            return FileUtilities.FileToBytes(fileName);
        }

        public static Image Bytes2Image(byte[] byteInput)
        {
            return Dial.Graphics.Imaging.ByteToImage(byteInput);
        }

        public static byte[] Image2Bytes(Image image)
        {
            return Dial.Graphics.Imaging.ImageToByte(image);
        }

        public static void Bytes2File(byte[] byteInput, string fileName)
        {
            // Used by the template, CSV and image helpers to write whole files in one call.
            FileUtilities.BytesToFile(byteInput, fileName);
        }

        #endregion Methods 

        #region Methods (10) 

        // Public Methods (10) 

        public static LuminaireType GetLuminaireType(Article luminaire)
        {
            // Classifies a luminaire as Complex or as one of four simple kinds. Any matching rule
            // returns Complex at once. Otherwise the LED variants are chosen when any LEO's lamp
            // data has a Module, and the model variants when the luminaire has an M4D model or a
            // preview-image geometry carries a mesh file.
            bool ledFlag = false;

            List<DataItem> dataItems = ULDEngine.GetDataItems(luminaire);

            // Mounting optionals always make the luminaire complex, as do several data items
            // unless an M4D model exists.
            if (luminaire.MountingOptionalsNode != null)
            {
                return LuminaireType.Complex;
            }

            if (dataItems.Count > 1 && luminaire.M4D == null)
            {
                return LuminaireType.Complex;
            }

            foreach (DataItem dataItem in dataItems)
            {
                // Without M4D, a case modulation with a basic angle or displacement of at least
                // 0.01 on any axis is complex. The one exception is a Y displacement when the
                // mounting is Suspended.
                if (luminaire.M4D == null)
                {
                    if (dataItem.Geo.ModX != null)
                    {
                        if (Math.Abs(dataItem.Geo.ModX.BasicAngle) >= 0.01)
                        {
                            return LuminaireType.Complex;
                        }

                        if (Math.Abs(dataItem.Geo.ModX.Displacement) >= 0.01)
                        {
                            return LuminaireType.Complex;
                        }
                    }

                    if (dataItem.Geo.ModY != null)
                    {
                        if (Math.Abs(dataItem.Geo.ModY.BasicAngle) >= 0.01)
                        {
                            return LuminaireType.Complex;
                        }

                        if (Math.Abs(dataItem.Geo.ModY.Displacement) >= 0.01 && (luminaire.MountingNode == null || luminaire.MountingNode.DialuxMountingType != (int)DialuxMountingType.Suspended))
                        {
                            return LuminaireType.Complex;
                        }
                    }

                    if (dataItem.Geo.ModZ != null)
                    {
                        if (Math.Abs(dataItem.Geo.ModZ.BasicAngle) >= 0.01)
                        {
                            return LuminaireType.Complex;
                        }

                        if (Math.Abs(dataItem.Geo.ModZ.Displacement) >= 0.01)
                        {
                            return LuminaireType.Complex;
                        }
                    }
                }

                // Spherical, hexagonal and triangular cases are complex whether or not a model
                // exists.
                if (dataItem.Geo.Shape3D == (int)Shape3D.Sphere || dataItem.Geo.Shape3D == (int)Shape3D.Hexagonal || dataItem.Geo.Shape3D == (int)Shape3D.Triangle)
                {
                    return LuminaireType.Complex;
                }

                // Without any model, more than two LEOs is complex, and two LEOs are allowed only
                // when exactly one of them is an emergency surface.
                if (luminaire.M4D == null && dataItem.Geo.M3D == null)
                {
                    if (dataItem.LEOList.Count > 2)
                    {
                        return LuminaireType.Complex;
                    }

                    if (dataItem.LEOList.Count == 2)
                    {
                        int emergencyLeos = 0;
                        foreach (LEO leo in dataItem.LEOList)
                        {
                            if (leo.LightEmittingSurface.Emergency)
                            {
                                emergencyLeos++;
                            }

                        }
                        if (emergencyLeos != 1)
                        {
                            return LuminaireType.Complex;
                        }
                    }
                }

                foreach (LEO leo in dataItem.LEOList)
                {
                    // ledFlag is set by any LEO, even one whose other checks lead to Complex
                    // later; it only matters when the luminaire ends up simple.
                    if (leo.LampData != null && leo.LampData.Module != null)
                    {
                        ledFlag = true;
                    }

                    // A surface modulation may be displaced by almost the case size on its axis:
                    // with SizeX 0.6, a displacement of 0.6 passes, while 0.601 or more is
                    // complex. Any angle of 0.01 or more is complex.
                    if (luminaire.M4D == null && dataItem.Geo.M3D == null)
                    {
                        if (leo.LightEmittingSurface.ModX != null)
                        {
                            if (Math.Abs(leo.LightEmittingSurface.ModX.BasicAngle) >= 0.01)
                            {
                                return LuminaireType.Complex;
                            }

                            if (Math.Abs(leo.LightEmittingSurface.ModX.Displacement) >= dataItem.Geo.SizeX + 0.001)
                            {
                                return LuminaireType.Complex;
                            }
                        }

                        if (leo.LightEmittingSurface.ModY != null)
                        {
                            if (Math.Abs(leo.LightEmittingSurface.ModY.BasicAngle) >= 0.01)
                            {
                                return LuminaireType.Complex;
                            }

                            if (Math.Abs(leo.LightEmittingSurface.ModY.Displacement) >= dataItem.Geo.SizeY + 0.001)
                            {
                                return LuminaireType.Complex;
                            }
                        }

                        if (leo.LightEmittingSurface.ModZ != null)
                        {
                            if (Math.Abs(leo.LightEmittingSurface.ModZ.BasicAngle) >= 0.01)
                            {
                                return LuminaireType.Complex;
                            }

                            if (Math.Abs(leo.LightEmittingSurface.ModZ.Displacement) >= dataItem.Geo.SizeZ + 0.001)
                            {
                                return LuminaireType.Complex;
                            }
                        }
                    }

                    // check optionals if different lampdatas exists and different lampdata are chached inside one leo -> complex
                    if (leo.LampDataOptionals != null)
                    {
                        // -10 marks that no equipment has been seen yet. Two optional lamp data
                        // with different equipment IDs within one LEO make the luminaire complex.
                        int savedValue = -10;
                        foreach (LampData lampData in leo.LampDataOptionals)
                        {
                            if (savedValue != -10 && savedValue != lampData.Equip.ID)
                            {
                                return LuminaireType.Complex;
                            }

                            savedValue = lampData.Equip.ID;
                        }
                    }
                }
            }

            // model except "normal" geometry with mesh?
            if (luminaire.M4D != null)
            {
                // An M4D model is checked before mesh files, so it alone decides between the two
                // model variants.
                if (!ledFlag)
                {
                    return LuminaireType.SimpleWithModel;
                }
                return LuminaireType.SimpleWithModelLED;
            }

            // A mesh file attached to a preview-image geometry also counts as a model; the first
            // one found decides.
            foreach (Geometry geo in luminaire.Geometries)
            {
                if (geo.NodeSubType == (int)StructureEnums.NodeSubType.PreviewImage)
                {
                    foreach (File file in geo.Files)
                    {
                        if (file.FileCategory == (int)StructureEnums.FileCategory.Mesh)
                        {
                            if (!ledFlag)
                            {
                                return LuminaireType.SimpleWithModel;
                            }
                            return LuminaireType.SimpleWithModelLED;
                        }
                    }
                }
            }

            // With no model at all, only the LED flag separates SimpleLED from Simple.
            if (ledFlag)
            {
                return LuminaireType.SimpleLED;
            }

            return LuminaireType.Simple;
        }

        public static List<Image> GetModelPreviews(object FileContent)
        {
            List<Image> previews = new List<Image>();
            try
            {
                // Loads model bytes into a COM M3D descriptor created from a fixed CLSID and turns
                // every stored preview into an Image. Any failure ends the collection silently,
                // returning the previews read so far, possibly none. FileContent is an object
                // because the COM call takes it by reference.
                M3DDescr m3dDesc = (M3DDescr)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("DECC9AB2-3180-4026-BC99-01B3CBF7656C")));
                m3dDesc.LoadSafeArray(ref FileContent);

                foreach (IPreview preview in (IStaticCollection)m3dDesc.Previews)
                {
                    // Each preview is saved to a byte array by the COM object and decoded with
                    // Bytes2Image.
                    previews.Add(Bytes2Image((byte[])preview.SavePictureToSafearray()));
                }
            }
            catch
            {
            }

            return previews;
        }

        public static Image GetLargestModelPreview(byte[] FileContent)
        {
            // Picks the preview with the most pixels; ties keep the earlier one, and an empty list
            // gives null. The other previews are not disposed here.
            List<Image> previews = GetModelPreviews(FileContent);

            long size = 0;
            Image maxPreview = null;
            foreach (Image preview in previews)
            {
                long s = preview.Width * preview.Height;
                if (s > size)
                {
                    maxPreview = preview;
                    size = s;
                }
            }

            return maxPreview;
        }

        public static LdcData GetLdcDataFromByteArray(byte[] ldcContent)
        {
            // Reads from LDC bytes, through the COM ULD creator, the case size, the first LEO's
            // size, shape and C-plane heights, and the first lamp data, then renders a preview.
            // After a failure, values read before it keep those values, later ones stay at their
            // zero or empty defaults, and the error flag is set.
            object bytearrayObj = ldcContent;
            double caseSizeX = 0;
            double caseSizeY = 0;
            double caseSizeZ = 0;
            double leoSizeX = 0;
            double leoSizeY = 0;
            double leoSizeZ = 0;
            int leoShape = 0;
            int eta_A = 0;
            double heightC0 = 0;
            double heightC90 = 0;
            double heightC180 = 0;
            double heightC270 = 0;
            int NoLamps = 0;
            string lampType = string.Empty;
            double EK = 0;

            Image preview = null;

            bool error;

            try
            {
                ULDCreator uldCreator = new ULDCreatorClass();

                Product uldProduct = (Product)uldCreator.CreateFromSafearray(ref bytearrayObj);

                IDataItem uldDataItem = uldProduct.get_DataItem(0);
                caseSizeX = uldDataItem.Size.m_X;
                caseSizeY = uldDataItem.Size.m_Y;
                caseSizeZ = uldDataItem.Size.m_Z;

                ILightEmittingObj3 leo = (ILightEmittingObj3)uldDataItem.get_LightEmittingObj(0);
                leoSizeX = leo.Size.m_X;
                leoSizeY = leo.Size.m_Y;
                leoSizeZ = leo.Size.m_Z;
                leoShape = leo.Shape2D;
                // EtaA is divided by 100 and banded: below 0.1 is Small, above 0.9 is Big,
                // anything else Medium. A quotient of 0.05 gives Small.
                double etaA = leo.PhotometricObj.EtaA / 100;
                eta_A = etaA < 0.1 ? (int)EtaTypes.Small : (etaA > 0.9 ? (int)EtaTypes.Big : (int)EtaTypes.Medium);
                heightC0 = leo.HeightC0;
                heightC90 = leo.HeightC90;
                heightC180 = leo.HeightC180;
                heightC270 = leo.HeightC270;
                // Lamp name, lamp count and total load come from the first lamp data only, with
                // name language 0.
                lampType = leo.get_LampData(0).get_Name(0);
                NoLamps = leo.get_LampData(0).NoLamps;
                EK = leo.get_LampData(0).TotalLoad;

                // The preview is rendered at the default photometry size; a rendering failure
                // gives a null preview without setting the error flag, because GetLdcImage
                // swallows it.
                preview = GetLdcImage(ldcContent, Photometry.DefaultPhotometrySize);
                error = false;
            }
            catch
            {
                error = true;
            }

            return new LdcData(caseSizeX, caseSizeY, caseSizeZ, leoSizeX, leoSizeY, leoSizeZ, leoShape, heightC0, heightC90, heightC180, heightC270, NoLamps, EK, error, preview, eta_A, lampType);
        }

        public static Image GetLdcImage(byte[] ldcContent, int width)
        {
            Image image = null;

            try
            {
                // Renders the LDC bytes as a bitmap in the UVE picture format at the given width;
                // any failure gives null.
                image = new Dial.Photometry.Photometry(ldcContent).GetPictureAsBitmap(PictureFormat.UVE, width);
            }
            catch
            {
            }

            return image;
        }

        public static object HandleDragDrop(object sender, DragEventArgs e)
        {
            // Only TextBox senders are handled, and the dropped content is returned as text. The
            // first dropped file is decoded as UTF-8 when it starts with the UTF-8 byte order mark
            // and with the system code page otherwise. Errors, such as a file shorter than three
            // bytes, give null.
            object returnValue = null;
            try
            {
                if (sender is TextBox)
                {
                    if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                    {
                        string[] dropped = (string[])e.Data.GetData(DataFormats.FileDrop);
                        byte[] txt = File2Bytes(dropped[0]);

                        Encoding enc;
                        if (txt[0] == 239 && txt[1] == 187 && txt[2] == 191)
                        {
                            enc = new UTF8Encoding(); // utf-8 files
                        }
                        else
                        {
                            enc = Encoding.Default;  // system code page
                        }

                        returnValue = enc.GetString(txt);
                    }
                    // When the drag also carries plain text, that text wins, because it is read
                    // after the file.
                    if (e.Data.GetDataPresent(DataFormats.Text, false))
                    {
                        returnValue = e.Data.GetData(DataFormats.Text);
                    }
                }
            }
            catch
            {
            }
            return returnValue;
        }

        public static void ImportText(Control target, string fileName)
        {
            try
            {
                Encoding encoding;
                // Replaces target.Text with the file decoded by DetectFileEncoding, which falls
                // back to the system default when no signature matches. Errors leave the text
                // unchanged.
                DetectFileEncoding(fileName, out encoding);

                target.Text = encoding.GetString(File2Bytes(fileName));
            }
            catch
            {
            }
        }

        public static DragDropEffects HandleDragEnter(object sender, DragEventArgs e)
        {
            // Files and text are accepted only for TextBox targets, matching what HandleDragDrop
            // can read; everything else gets None.
            if (sender is TextBox)
            {
                if (e.Data != null)
                {
                    if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                    {
                        return DragDropEffects.All;
                    }
                    else if (e.Data.GetDataPresent(DataFormats.Text, false))
                    {
                        return DragDropEffects.All;
                    }
                    else
                    {
                        return DragDropEffects.None;
                    }
                }
                else
                {
                    return DragDropEffects.None;
                }
            }
            else
            {
                return DragDropEffects.None;
            }
        }

        public static double FeetToMeters(double x)
        {
            // Dividing by the number of feet per metre converts feet to metres: 10 ft gives 3.048
            // m.
            return x / FeetPerMeter;
        }

        public static decimal FeetToMeters(decimal x)
        {
            // The decimal overloads use a literal with fewer digits than FeetPerMeter, so decimal
            // and double results can differ in the last places.
            return x / 3.28083989501312m;
        }

        public static double MetersToFeet(double x)
        {
            // 2 m gives about 6.5617 ft.
            return x * FeetPerMeter;
        }

        public static decimal MetersToFeet(decimal x)
        {
            return x * 3.28083989501312m;
        }

        public static bool IsFileInUse(string path)
        {
            // Tries to open the file with FileMode.Open and the default read/write access. Success
            // returns false, and an IOException such as a sharing violation returns true. A
            // missing file is rethrown, and other errors, such as access being denied for a
            // read-only file, reach the caller.
            try
            {
                // The stream is disposed at once, so the check itself does not keep the file open.
                new FileStream(path, FileMode.Open).Dispose();
                return false;
            }
            catch (FileNotFoundException notFound)
            {
                throw notFound;
            }
            catch (IOException)
            {
                return true;
            }
        }

        public static IEnumerable<dynamic> GetLeosWithMissingShapeId(DBA dba)
        {
            // Finds photometry nodes whose geometry has Shape2DID 0, joined through fixed node
            // type, subtype and table-name IDs, and projects each row to a dynamic object with
            // renamed fields. string.Format has no arguments here and only returns the query text.
            var query = string.Format("SELECT Node.ID AS GeometryPhotometryId, Node_1.ID AS FilePhotometryId," +
                " FileName.ID AS FileNameId, FileName.Label, FileContent.ID AS FileContentId, Geometry.ID AS GeometryId, Geometry.Shape2DID AS Shape2DId FROM" +
                " (((((Node AS Node_1 INNER JOIN (Node INNER JOIN NodeLink  ON (Node.ID=NodeLink.ParentID) " +
                "  AND (Node.ID = NodeLink.ParentID) AND (Node.ID = NodeLink.ParentID)) ON Node_1.ID = NodeLink.ChildID)" +
                " INNER JOIN Link ON Node_1.ID = Link.ParentID) INNER JOIN FileName ON Link.ChildID = FileName.ID) " +
                " INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) INNER JOIN Link AS Link_1 ON Node.ID" +
                " = Link_1.ParentID) INNER JOIN Geometry ON Link_1.ChildID = Geometry.ID WHERE  (((Geometry.Shape2DID)=0) " +
                "AND ((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=3) AND ((Node_1.NodeTypeID)=5) AND" +
                " ((Node_1.NodeSubTypeID)=3) AND ((Link.ChildTableNameID)=26) AND ((Link_1.ChildTableNameID)=13));");


            // The query runs immediately; dba must already be usable for ExecuteDBQuery.
            var data = dba.ExecuteDBQuery(query);

            // The projection and the filter dropping labels equal to "empty" are deferred, so they
            // run on every enumeration and create new objects each time.
            IEnumerable<dynamic> result = data.Rows.Cast<DataRow>()
              .Select(row =>
                {
                    dynamic leo = new System.Dynamic.ExpandoObject();

                    leo.GeometryPhotometryId = row["GeometryPhotometryId"];
                    leo.FilePhotometryId = row["FilePhotometryId"];
                    leo.PhotometryFileNameId = row["FileNameId"];
                    leo.PhotometryFileName = row["Label"];
                    leo.PhotometryFileContentId = row["FileContentId"];
                    leo.GeometryId = row["GeometryId"];
                    leo.Shape2DId = row["Shape2DId"];

                    return leo;
                })
             .Where(item => item.PhotometryFileName != "empty");

            return result;
        }

        #endregion Methods

        /// <summary>
        /// Range rule used by CheckProperties. Type must equal the checked property's type, and
        /// values count as out of range only when strictly below MinValue or above MaxValue; the
        /// internal setters keep the rules fixed from outside the assembly.
        /// </summary>
        private class PropertyCheckInformation
        {
            public string Name { get; internal set; }

            public Type Type { get; internal set; }

            public double MinValue { get; internal set; }

            public double MaxValue { get; internal set; }
        }
    }
}
