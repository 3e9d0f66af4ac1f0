/*
 * Exports luminaire photometries from a database-backed article model into EULUMDAT (.ldt) or
 * IESNA LM-63 (.ies) files; when no target type is requested, TM14 and LTLI sources are copied
 * unchanged. ExportPhotometries loads articles and walks every data item and LEO. For each one,
 * FillValues gathers case, LEO and C-height sizes plus lamp lists, and the method then picks which
 * photometry file to write. WritePhotometricFile detects the source format, converts when needed,
 * and calls WritePhotometryToLDT or WritePhotometryToIES, which rewrite header, geometry and
 * lamp-set lines. Static fields carry state across these calls: _multiplierFactor feeds the IES
 * converter, _fileCount counts written files and drives name suffixes, and
 * _modelInformationmodelInf holds the 3D model that GetCaseAndLeoFromModel reads when it is given
 * none. Failures are collected per target name in _errors instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Export;
using Dial.PhotometrySuite.Export.Eulumdat;
using Dial.PhotometrySuite.Export.IESNA;
using Dial.PhotometrySuite.Import;
using Dial.PhotometryTools.Core;
using Dial.PhotometryTools.LDT;
using M3dToolboxWrapper;
using PhotometricFunctions;
using Structure;
using StructureEnums;
using ZipDeCompressor;
using DataItem = Structure.DataItem;
using Degree = Dial.PhotometryTools.Core.Degree;
using Direction = Dial.PhotometryTools.Core.Direction;
using File = Structure.File;
using LampData = Structure.LampData;
using Module = Structure.Module;
using Rotation = Dial.PhotometryTools.Core.Rotation;

namespace PhotometryExport
{
    /// <summary>
    /// Exports single or a list of photometries.
    /// </summary>
    public class PhotometryExporter
    {
        /// <summary>
        /// Contains position of a specific value.
        /// </summary>
        public enum FixedLdtLines
        {
            /// <summary>
            /// Members are zero-based indices into the list of EULUMDAT lines. NumberLamps is index
            /// 25, and the six-line lamp-set blocks follow from index 26 on. That is why
            /// GetPhotometryFromLDT and WritePhotometryToLDT hard-code 26 when they remove and
            /// insert lamp sets.
            /// </summary>
            ManufName = 0,
            Type,
            Symmetrie,
            NumberCPlanes,
            DistanceCPlanes,
            /// <summary>
            /// Index 5 holds the number of luminous intensities per C plane, and index 6 holds
            /// their angular spacing. Neither is changed by this exporter.
            /// </summary>
            NumberLumens,
            DistanceLumens,
            ProtocolNo,
            ArtName,
            ArtNo,
            FileName,
            DateOriginator,
            /// <summary>
            /// CaseLength through LeoWidth (12 to 16) and C0 through C270 (17 to 20) are written in
            /// millimetres. The writers multiply the metre values by 1000 and format them with "0",
            /// so 0.6 m becomes "600".
            /// </summary>
            CaseLength,
            CaseWidth,
            CaseHeight,
            LeoLength,
            LeoWidth,
            C0,
            C90,
            C180,
            C270,
            /// <summary>
            /// Index 22 (Effectivity) is overwritten by WritePhotometryToLDT with the rounded
            /// efficiency that LDTFile computes from the rewritten lines.
            /// </summary>
            PercentLowerFlux,
            Effectivity,
            FactorOpticalToUseLumens,
            Tilt,
            NumberLamps
        }

        /// <summary>
        /// Contains values placed after the [TILT=x] line.
        /// </summary>
        public enum FixedIESLinesAfterTILT
        {
            /// <summary>
            /// Starts at 1, so these are not zero-based indices. NrLamps is used as token index 1
            /// of a split multiple-use line in RotateIESUsingPhotometryTools. That is the same slot
            /// that MultipleUseLinePos calls LumenPerLamp.
            /// </summary>
            NrLamps = 1,
            LumenPerLamp,
            Multiplier,
            NrVertAngles,
            NrHorzAngles,
            PhotType,
            UnitsType,
            Width,
            Length,
            Height,
            BallastFactor,
            Reserved,
            Wattage,
            BeginVertAngles
        }

        public enum ModelType
        {
            /// <summary>
            /// Unknown tells GetModelDimensions to keep using the model already stored in
            /// _modelInformationmodelInf. If that field is also Unknown, the switch throws
            /// ArgumentException.
            /// </summary>
            Unknown = -1,
            M4D,
            M3D
        }

        /// <summary>
        /// Contains the imortant fix values in a ies-structure only for the values after the [TILT=x] line.
        /// </summary>
        public enum MultipleUseLinePos
        {
            /// <summary>
            /// Zero-based token positions in the 13-value LM-63 block that follows the TILT line.
            /// Tokens 0 to 9 are written on one line and tokens 10 to 12 (BallastFactor, Reserved,
            /// Wattage) on the next, as WritePhotometryToIES rebuilds them.
            /// </summary>
            NrLamps = 0,
            LumenPerLamp,
            Multiplier,
            NrVertAngles,
            NrHorzAngles,
            PhotType,
            /// <summary>
            /// UnitsType is set to "2" whenever the writer puts metre sizes into Width, Length and
            /// Height.
            /// </summary>
            UnitsType,
            Width,
            Length,
            Height,
            BallastFactor,
            Reserved,
            Wattage
        }

        /// <summary>
        /// Contains the type and the content of a luminaire model.
        /// </summary>
        public struct modelInformation
        {
            /// <summary>
            /// Unknown means no model is known; GetModelDimensions then falls back to the stored
            /// static model.
            /// </summary>
            public ModelType Type;
            /// <summary>
            /// Raw model file bytes. They are loaded by M4dDescr.LoadFile or M3dDescr.LoadM3d,
            /// depending on Type.
            /// </summary>
            public byte[] Content;
        }

        /// <summary>
        /// Keys of the values dictionary that FillValues builds and WritePhotometricFile reads. All
        /// sizes in it are in metres.
        /// </summary>
        private const string TextLeoLength = "leoLength";
        private const string TextLeoWidth = "leoWidth";
        private const string TextCaseLength = "caseLength";
        private const string TextCaseWidth = "caseWidth";
        private const string TextCaseHeight = "caseHeight";
        private const string TextC0 = "c0";
        private const string TextC90 = "c90";
        private const string TextC180 = "c180";
        private const string TextC270 = "c270";
        /// <summary>
        /// Holds 1 for a round case and 0 otherwise. FillDiValues sets it from the data item's
        /// Shape3D and the mounting.
        /// </summary>
        private const string ConstIsRound = "isRound";
        /// <summary>
        /// Holds 1 when the LEO's GeoData.Shape2D equals 2. The LDT writer then writes LeoWidth as
        /// "0".
        /// </summary>
        private const string LeoIsRound = "leoIsRound";
        /// <summary>
        /// Not part of the initial dictionary in FillValues. FillDiValues adds it through the
        /// indexer, so it exists only after FillDiValues has run.
        /// </summary>
        private const string CaseShape = "caseShape";

        /// <summary>
        /// Shared by every instance. It is set just before each WritePhotometricFile call (total
        /// flux / 1000 × lamp count) and reset to 0 afterwards. ConvertToIES reads it as the
        /// converter's MultiplierFactor. Example: 3000 lm and 2 lamps give 6.
        /// </summary>
        private static double _multiplierFactor;
        /// <summary>
        /// Shared by every instance and reset to 0 at the start of each export run. It counts
        /// successful writes over the whole run, is used as the "-n" file-name suffix, and is the
        /// export's return value.
        /// </summary>
        private static int _fileCount;
        private readonly string _dbPath;
        /// <summary>
        /// Maps a target description or file name to the exception raised for it. AddError keeps
        /// only the first exception per key.
        /// </summary>
        private readonly Dictionary<string, Exception> _errors = new Dictionary<string, Exception>();

        /// <summary>
        /// Current model, shared by all instances. ExportPhotometries sets it per article (M4D) or
        /// per data item (M3D) before writing, and GetModelDimensions falls back to it when it is
        /// called with ModelType.Unknown.
        /// </summary>
        private static modelInformation _modelInformationmodelInf;
        private readonly DBA _databaseAccess;
        /// <summary>
        /// Set by the pattern overloads of ExportPhotometries and by FileNamePattern. It stays in
        /// effect for later export calls on the same instance until it is replaced.
        /// </summary>
        private string _fileNamePattern;
        /// <summary>
        /// Copied from useLeoSpapeAsModelShape at the start of each article-list export.
        /// WritePhotometricFile passes it to WritePhotometryToLDT, where it switches round LEOs to
        /// the SetLdtCaseDimensionToCone case layout.
        /// </summary>
        private bool _useLeoSpapeAsCaseShape;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhotometryExporter"/> class.
        /// </summary>
        public PhotometryExporter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhotometryExporter"/> class.
        /// </summary>
        /// <param name="dbPath">The database path.</param>
        public PhotometryExporter(string dbPath)
        {
            _dbPath = dbPath;
            // Only this constructor creates _databaseAccess. After the parameterless constructor,
            // OpenCon and CloseCon do nothing, while CheckDbVersion, GetSelectedArticle, GetFile
            // and the id-based export dereference the field directly and so need this constructor.
            _databaseAccess = new DBA(dbPath, false);
        }

        /// <summary>
        /// Gets the database path.
        /// </summary>
        /// <value>
        /// The database path.
        /// </value>
        public string DbPath
        {
            get { return _dbPath; }
        }

        /// <summary>
        /// Gets the exported photometries.
        /// </summary>
        /// <value>
        /// The exported photometries.
        /// </value>
        public List<string> ExportedPhotometries { get; set; } = new List<string>();

        /// <summary>
        /// Gets the selected article.
        /// </summary>
        /// <value>
        /// The selected article.
        /// </value>
        public Article SelectedArticle { get; private set; }

        /// <summary>
        /// Gets or sets the name of the file name pattern.
        /// <para>Replacement of the following items is supported</para>
        /// <para>&lt;Manufacturer_Name&gt;: The <see cref="Article"/> name of the manufacturer.</para>
        /// <para>&lt;Article_ID&gt;: The <see cref="Article"/> id.</para>
        /// <para>&lt;Article_Name&gt;: The <see cref="Article"/> name.</para>
        /// <para>&lt;Article_Number&gt;: The <see cref="Article"/> number.</para>
        /// <para>&lt;Article_Identifier&gt;: The <see cref="Article"/> unique identifier.</para>
        /// </summary>
        /// <value>
        /// The name of the file name pattern.
        /// </value>
        public string FileNamePattern
        {
            get { return _fileNamePattern; }
            set { _fileNamePattern = value; }
        }

        /// <summary>
        /// Gets the errors, which accur in this PhotometryExport library.<para />
        /// The keys of that dictionary are describing the targetfile of the export process and what happens in the error. <para />
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        public Dictionary<string, Exception> Errors
        {
            // Returns a copy, so callers can enumerate it while a later export clears and refills
            // _errors.
            get { return new Dictionary<string, Exception>(_errors); }
        }

        /// <summary>
        /// Gets the last exception.
        /// </summary>
        /// <value>
        /// The last exception.
        /// </value>
        public Exception LastException { get; private set; }

        /// <summary>
        /// Opens the database connection.
        /// </summary>
        public void OpenCon()
        {
            // Opens only when the connection is not already open, so calling it twice is harmless.
            if (_databaseAccess != null && _databaseAccess.State != ConnectionState.Open)
            {
                _databaseAccess.OpenDBConnection();
            }
        }

        /// <summary>
        /// Closes the database connection.
        /// </summary>
        public void CloseCon()
        {
            // Closes only an open connection; a null or already closed connection is left alone.
            if (_databaseAccess != null && _databaseAccess.State == ConnectionState.Open)
            {
                _databaseAccess.CloseDBConnection();
            }
        }

        /// <summary>
        /// Checks the database version.
        /// </summary>
        /// <returns>true, if DbVersion is feasable, otherwise false.</returns>
        public bool CheckDbVersion()
        {
            // True when the connection was already open. In that case the caller owns it and the
            // finally block leaves it open.
            var needToOpen = (_databaseAccess.State == ConnectionState.Open);
            if (!needToOpen)
            {
                _databaseAccess.OpenDBConnection();
            }
            try
            {
                // Both strings are parsed with System.Version and compared component by component.
                // For example, "2.10.0" is newer than "2.9.5", which a plain string comparison
                // would get wrong.
                var currentProgramDbVersion = new Version(_databaseAccess.GetDatabaseStatus("DBStructure", false));
                var requiredProgramBbVersion = new Version(DBA.MinRequiredDBStructure);
                return currentProgramDbVersion.CompareTo(requiredProgramBbVersion) >= 0;
            }
            catch
            {
                // Any failure, such as a missing status entry or a string that Version cannot
                // parse, counts as an unsuitable database.
                return false;
            }
            finally
            {
                // Closes only a connection this method opened itself, and only if it is not
                // already closed.
                if (!needToOpen && _databaseAccess.State != ConnectionState.Closed)
                {
                    _databaseAccess.CloseDBConnection();
                }
            }
        }

        /// <summary>
        /// Gets the selected article.
        /// </summary>
        /// <param name="artId">The art identifier.</param>
        /// <param name="langId">The lang identifier.</param>
        /// <returns></returns>
        public bool GetSelectedArticle(int artId, int langId)
        {
            // Same pattern as CheckDbVersion: the connection is opened only when it is not already
            // open, and closed again afterwards.
            var needToOpen = (_databaseAccess.State == ConnectionState.Open);
            if (!needToOpen)
            {
                _databaseAccess.OpenDBConnection();
            }

            try
            {
                // Overwrites SelectedArticle. GetProductDescription and
                // SendSelectedArticleToDialux reuse this cached article while its ID matches.
                SelectedArticle = _databaseAccess.GetLuminaireUsingFileCache(artId, langId);
            }
            catch
            {
                // A failed lookup clears the cached article, so later callers reload it instead of
                // using stale data.
                SelectedArticle = null;
            }
            finally
            {
                if (!needToOpen)
                {
                    _databaseAccess.CloseDBConnection();
                }
            }
            // Success needs both a loaded article and a non-empty InternalIdentifier. An article
            // without an identifier stays cached but is reported as false.
            return SelectedArticle != null && !string.IsNullOrEmpty(SelectedArticle.InternalIdentifier);
        }

        /// <summary>
        /// Gets the file.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <returns></returns>
        public File GetFile(int fileId)
        {
            // Opens the connection temporarily, just like the other lookups, when it was not open
            // already.
            var needToOpen = (_databaseAccess.State == ConnectionState.Open);
            if (!needToOpen)
            {
                _databaseAccess.OpenDBConnection();
            }

            // Fetches the file record with its binary content, which TestPhotometry and the
            // writers need.
            var file = _databaseAccess.GetFile(fileId, true, false);

            if (!needToOpen)
            {
                _databaseAccess.CloseDBConnection();
            }
            return file;
        }

        /// <summary>
        /// Tests the photometry.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <returns></returns>
        public static PhotometryType TestPhotometry(File f)
        {
            // A null file reports NONE instead of throwing, so callers can treat it as an
            // unsupported format.
            if (f == null)
            {
                return PhotometryType.NONE;
            }

            // The content is decoded as ASCII and split into lines after all carriage returns are
            // dropped, so LF, CRLF and CR-LF mixtures give the same lines.
            var asciiEncoding = new ASCIIEncoding();
            var content = asciiEncoding.GetString(f.BinaryContent);
            var contentLines = content.Replace("\r", string.Empty).Split(new[] { "\n" }, StringSplitOptions.None);
            if (contentLines.Length > 0)
            {
                var ldtIesCheckLine = contentLines[0];
                // The checks run in order and the first match wins. A first line
                // "IESNA:LM-63-2002" gives IES before any LDT test is tried.
                if (ldtIesCheckLine.ToUpper().StartsWith("IESNA"))
                {
                    return PhotometryType.IES;
                }

                // A first line starting with CIBSE, in any case, marks TM14. Such files are only
                // copied as they are in WritePhotometricFile.
                if (ldtIesCheckLine.ToUpper().StartsWith("CIBSE"))
                {
                    return PhotometryType.TM14;
                }

                // This test is case-sensitive, unlike the two before it.
                if (ldtIesCheckLine.Contains("LTLI"))
                {
                    return PhotometryType.LTLI;
                }

                if (contentLines.Length > 2)
                {
                    // The third line of a EULUMDAT file is the symmetry indicator, which must be
                    // an integer from 0 to 4. For example, "2" gives LDT, while "5" or "2.0" does
                    // not.
                    var symmetryValue = contentLines[2];
                    int returnInt;
                    if (int.TryParse(symmetryValue, out returnInt) && returnInt >= 0 && returnInt <= 4)
                    {
                        return PhotometryType.LDT;
                    }
                }

                // Catches IES files that have no IESNA header line but do carry all three keyword
                // lines somewhere in the content.
                if ((content.Contains("[MANUFAC]")) && (content.Contains("[LUMINAIRE]")) && (content.Contains("[LUMCAT]")))
                {
                    return PhotometryType.IES;
                }
            }
            // Also returned for empty content: the split then yields one empty line that matches
            // none of the tests.
            return PhotometryType.NONE;
        }

        /// <summary>
        /// Gets the product LDC file for the selected product.
        /// </summary>
        /// <param name="ldcId">The LDC identifier.</param>
        /// <param name="langId">The lang identifier.</param>
        /// <returns></returns>
        public File GetProductLdcFile(int ldcId, int langId)
        {
            // Delegates to GetFile with the LDC id.
            return GetFile(ldcId);
        }

        /// <summary>
        /// Gets the product description.
        /// </summary>
        /// <param name="artId">The art identifier.</param>
        /// <param name="langId">The lang identifier.</param>
        /// <returns></returns>
        public string GetProductDescription(int artId, int langId)
        {
            // Reloads when nothing is cached or the cached article has another ID.
            if ((SelectedArticle == null) || SelectedArticle.ID != artId)
            {
                GetSelectedArticle(artId, langId);
            }
            if (SelectedArticle == null)
            {
                return string.Empty;
            }
            // Falls back to the language 0 text when the requested language gives null or an empty
            // string.
            var returnDescription = SelectedArticle.GetDescription(langId);
            if (string.IsNullOrEmpty(returnDescription))
            {
                returnDescription = SelectedArticle.GetDescription(0);
            }
            return returnDescription;
        }

        /// <summary>
        /// Gets the product description by the specified descriptions Id.
        /// </summary>
        /// <param name="descId">The LDC identifier.</param>
        /// <param name="langId">The lang identifier.</param>
        /// <returns></returns>
        public string GetProductDescriptionById(int descId, int langId)
        {
            // The connection is opened only when it is not already open, and closed at the end of
            // the method.
            var needToOpen = (_databaseAccess.State == ConnectionState.Open);
            if (!needToOpen)
            {
                _databaseAccess.OpenDBConnection();
            }

            // Looks up the language-dependent text record by id.
            var ldi = _databaseAccess.GetLanguageDependentInformation(descId, 0, false);
            if (ldi == null)
            {
                return string.Empty;
            }
            // Requested language first, then language 0, the same fallback GetProductDescription
            // uses.
            var returnText = ldi.GetContent(langId);
            if (string.IsNullOrEmpty(returnText))
            {
                returnText = ldi.GetContent(0);
            }

            if (!needToOpen)
            {
                _databaseAccess.CloseDBConnection();
            }
            return returnText;
        }

        /// <summary>
        /// Sends the selected article to dialux.
        /// </summary>
        /// <param name="artId">The art identifier.</param>
        /// <param name="langId">The lang identifier.</param>
        /// <param name="toProject">if set to <c>true</c> [to project].</param>
        /// <returns></returns>
        public bool SendSelectedArticleToDialux(int artId, int langId, bool toProject)
        {
            // A missing or different cached article is loaded first, and loading failure returns
            // false before ULDEngine is called.
            if ((SelectedArticle == null) || SelectedArticle.ID != artId)
            {
                if (!GetSelectedArticle(artId, langId))
                {
                    return false;
                }
            }

            // toProject chooses between sending the article to the user database and sending it
            // into the current project.
            if (!toProject)
            {
                ULDEngine.CreateULDAndSendToUserDatabase(SelectedArticle);
            }
            else
            {
                ULDEngine.CreateULDAndSendToProject(SelectedArticle);
            }

            return true;
        }

        /// <summary>
        /// Exports the photometries for given list of articles ids.
        /// </summary>
        /// <param name="articleIds">The article ids.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns>The count of exported files.</returns>
        public int ExportPhotometries(List<int> articleIds, int langId, string targetDir, string manufName, bool writeModifiedByDial = true)
        {
            // Delegates with PhotometryType.NONE, so each photometry is written in its own source
            // format.
            return ExportPhotometries(articleIds, langId, targetDir, manufName, PhotometryType.NONE, writeModifiedByDial);
        }

        /// <summary>
        /// Exports the photometries for given list of articles ids.
        /// </summary>
        /// <param name="articleIds">The article ids.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns>The count of exported files.</returns>
        public int ExportPhotometries(List<int> articleIds, int langId, string targetDir, string manufName, PhotometryType fileType, bool writeModifiedByDial = true)
        {
            // Delegates with rotateIES false.
            return ExportPhotometries(articleIds, langId, targetDir, manufName, fileType, false, writeModifiedByDial);
        }

        /// <summary>
        /// Exports the photometries.
        /// </summary>
        /// <param name="articleIds">The article ids.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="fileNamePattern">The name of the output files if set.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns> The count of exported files.</returns>
        public int ExportPhotometries(List<int> articleIds, int langId, string targetDir, string fileNamePattern, string manufName, PhotometryType fileType, bool writeModifiedByDial = true)
        {
            // Stores the pattern in the instance field, so it stays in effect for later exports
            // that do not pass one.
            _fileNamePattern = fileNamePattern;
            return ExportPhotometries(articleIds, langId, targetDir, manufName, fileType, false, writeModifiedByDial);
        }

        /// <summary>
        /// Exports the photometries.
        /// </summary>
        /// <param name="articles">Collection of articles to be exported.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="fileNamePattern">The name of the output files if set.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns> The count of exported files.</returns>
        public int ExportPhotometries(List<Article> articles, int langId, string targetDir, string fileNamePattern, string manufName, PhotometryType fileType, bool writeModifiedByDial = true)
        {
            // Same as the id-based pattern overload, but starts from already loaded articles.
            _fileNamePattern = fileNamePattern;
            return ExportPhotometries(articles, langId, targetDir, manufName, fileType, false, writeModifiedByDial);
        }

        /// <summary>
        /// Exports the photometries.
        /// </summary>
        /// <param name="articleIds">The article ids.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="rotateIES">Rotates the leo for IES Photometries.</param>
        /// <param name="useLeoSpapeAsModelShape">If true, the leo shape application from photometry module will be used for the shape of model in LDT export</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns>
        ///  The count of exported files.
        /// </returns>
        public int ExportPhotometries(List<int> articleIds, int langId, string targetDir, string manufName, PhotometryType fileType, bool rotateIES, bool writeModifiedByDial = true, bool useLeoSpapeAsModelShape = false)
        {
            // Errors from a previous run are dropped. The article-list overload clears them again
            // when it starts.
            _errors.Clear();
            List<Article> articles = new List<Article>();
            if (articleIds == null)
            {
                // A null id list is recorded as an error and exports nothing.
                AddError("No Article selected", new ArgumentNullException());
                return 0;
            }
            // Keeps one connection open for all lookups instead of reopening it for each id.
            OpenCon();
            foreach (var articleId in articleIds)
            {
                try
                {
                    // Articles are always loaded with language 0. langId is only passed on to the
                    // list overload.
                    Article article = _databaseAccess.GetLuminaireUsingFileCache(articleId, 0);
                    articles.Add(article);
                }
                catch (Exception e)
                {
                    // The first id that fails to load aborts the whole export with 0, and no
                    // article is exported.
                    _errors.Add("Could not get Luminaire from FileCache.", e);
                    return 0;
                }
            }
            CloseCon();
            // Delegates to the overload that does the actual writing.
            return ExportPhotometries(articles, langId, targetDir, manufName, fileType, rotateIES, writeModifiedByDial, useLeoSpapeAsModelShape);
        }

        /// <summary>
        /// Exports the photometries.
        /// </summary>
        /// <param name="articles">The articles.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="manufName">Name of the manufacturer.</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns></returns>
        public int ExportPhotometries(List<Article> articles, int langId, string targetDir, string manufName, bool writeModifiedByDial = true)
        {
            // Delegates with NONE, so the source format is kept.
            return ExportPhotometries(articles, langId, targetDir, manufName, PhotometryType.NONE, writeModifiedByDial);
        }


        /// <summary>
        /// Exports the photometries.
        /// </summary>
        /// <param name="articles">The articles.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="manufName">Name of the manufacturer.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns></returns>
        public int ExportPhotometries(List<Article> articles, int langId, string targetDir, string manufName, PhotometryType fileType, bool writeModifiedByDial = true)
        {
            // Delegates with rotateIES false.
            return ExportPhotometries(articles, langId, targetDir, manufName, fileType, false, writeModifiedByDial);
        }

        /// <summary>
        /// Exports the photometries.
        /// </summary>
        /// <param name="articles">The articles.</param>
        /// <param name="langId">The language identifier.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="manufName">Name of the manufacturer.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="rotateIES">Rotates the leo for IES Photometries.</param>
        /// <param name="useLeoSpapeAsModelShape">If true, the leo shape application from photometry module will be used for the shape of model in LDT export</param>
        /// <param name="writeModifiedByDial">Describes if a line will be written to the file saying that it has been modified by the photometry export module.</param>
        /// <returns></returns>
        public int ExportPhotometries(List<Article> articles, int langId, string targetDir, string manufName, PhotometryType fileType, bool rotateIES, bool writeModifiedByDial=true, bool useLeoSpapeAsModelShape = false)
        {
            // Stored in a field because WritePhotometricFile reads it deep inside the write chain
            // instead of taking it as a parameter.
            _useLeoSpapeAsCaseShape = useLeoSpapeAsModelShape;
            _errors.Clear();
            if (articles == null)
            {
                AddError("No Article selected", new ArgumentNullException());
                return 0;
            }
            try
            {
                // Creates the target directory when needed. A failure records an error and returns
                // 0 before anything is written.
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }
            }
            catch (Exception e)
            {
                _errors.Add("Not able to create target directory.", e);
                return 0;
            }

            // Rotation of LEO sizes only matters for IES output, so it is turned off for any other
            // target type, including NONE.
            if (fileType != PhotometryType.IES)
            {
                rotateIES = false;
            }
            // Restarts the static counter. It is both the suffix source for file names and the
            // returned count.
            _fileCount = 0;
            foreach (var article in articles)
            {
                var wallMount = false;
                // DialuxMountingType values 4 or 64 mark the article as wall-mounted. FillDiValues
                // then maps the case axes differently.
                if (article.MountingNode != null)
                {
                    if (article.MountingNode.DialuxMountingType == 4 ||
                        article.MountingNode.DialuxMountingType == 64)
                    {
                        wallMount = true;
                    }
                }
                // The model information is reset per article. An article-level M4D model is used
                // for all of the article's data items, and it takes precedence over any per-item
                // M3D model.
                var m4D = false;
                _modelInformationmodelInf.Type = ModelType.Unknown;
                _modelInformationmodelInf.Content = null;
                if (article.M4D != null)
                {
                    m4D = true;
                    _modelInformationmodelInf.Type = ModelType.M4D;
                    _modelInformationmodelInf.Content = article.M4D.BinaryContent;
                }
                // No multiplier applies until a branch below sets it for a specific write.
                _multiplierFactor = 0;
                List<DataItem> dis;
                try
                {
                    // A failure here ends the whole export with 0, even if earlier articles
                    // already wrote files.
                    dis = ULDEngine.GetDataItems(article);
                }
                catch (Exception e)
                {
                    _errors.Add("Not able to get DataItems", e);
                    return 0;
                }

                foreach (var di in dis)
                {
                    // Without an article M4D, each data item supplies its own M3D model or none.
                    // The static model is reset first so that an item without a model does not
                    // inherit the previous item's model.
                    var m3D = false;
                    if (!m4D)
                    {
                        _modelInformationmodelInf.Type = ModelType.Unknown;
                        _modelInformationmodelInf.Content = null;
                        m3D = di.Geo != null && di.Geo.M3D != null;
                        if (m3D)
                        {
                            _modelInformationmodelInf.Type = ModelType.M3D;
                            _modelInformationmodelInf.Content = di.Geo.M3D.BinaryContent;
                        }
                    }
                    // Passed on as hasModel. It decides whether the writers may read case and LEO
                    // sizes from the model.
                    var hasModel = m3D || m4D;

                    // Data items without a LEO list produce no files.
                    if (di != null && di.LEOList != null)
                    {
                        // Counts LEOs from 0. The index selects the matching LEO in the M4D or M3D
                        // model when sizes are read from it.
                        int leoIndex = -1;
                        foreach (var leo in di.LEOList)
                        {
                            leoIndex++;
                            int rotation;
                            try
                            {
                                // The LDC rotation is rounded to whole degrees, for example 89.6
                                // becomes 90. Only 90, 180 and 270 later map to a real rotation.
                                rotation = Convert.ToInt32(Math.Round(leo.LightEmittingSurface.LDCRotation, 0));
                            }
                            catch (Exception)
                            {
                                // Any conversion failure, for example a value outside the int
                                // range, falls back to no rotation.
                                rotation = 0;
                            }
                            var values = new Dictionary<string, double>();
                            List<LampData> lamps;
                            List<LampData> lampsWithLdc;
                            List<LampData> equipmentWithLdc;
                            // True exactly when OverrideModelGeometryEnum is NoOverride. It is
                            // passed on as useModelLeoSize, so the writers prefer the model's LEO
                            // size only in that case.
                            bool isOverridden = leo.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.NoOverride;
                            // Builds the size dictionary and splits the LEO's lamp data into plain
                            // lamps, lamps with their own photometry, and equipments with their
                            // own photometry. All later branches depend on these three lists.
                            FillValues(di, leo, wallMount, out values, out lamps, out lampsWithLdc, out equipmentWithLdc, rotateIES);
                            // Without a pattern the base name is
                            // "<InternalIdentifier>-<LightEmittingSurface.ID>", for example
                            // "ABC123-7". With a pattern, every LEO of an article gets the same
                            // base name, and only the _fileCount suffixes added below tell the
                            // files apart.
                            var fileNameWithoutExt = string.IsNullOrEmpty(_fileNamePattern) ? Helper.CreateProperFileName(article.InternalIdentifier + "-" + leo.LightEmittingSurface.ID) : CreateFromFileNamePattern(article);
                            // Strips backslashes so that the name cannot add directory levels to
                            // the target path.
                            fileNameWithoutExt = GetValidFileName(fileNameWithoutExt);

                            // Tracks the latest target name, which is also the key under which the
                            // catch block below records an error.
                            string name = fileNameWithoutExt;
                            try
                            {
                                // Defaults to one lamp when no equipment gives a count.
                                var nolamps = 1;
                                // The module branch is taken when the main lamp data has a module
                                // with channels. Each entry in lamps then leads to one or more
                                // files.
                                if (leo?.LampData?.Module?.Channels != null)
                                {
                                    // The lamp count is read from the first entry's equipment
                                    // only, and is then used for every entry in the loop.
                                    if (lamps != null && lamps.Count > 0 && lamps[0] != null && lamps[0].Equip != null)
                                        nolamps = lamps[0].Equip.NoLamps;

                                    foreach (var lampData in lamps)
                                    {
                                        // The multiplier sums the flux of all module channels. For
                                        // example, channels with 1500 lm and 500 lm and 2 lamps
                                        // give 2000 / 1000 × 2 = 4.
                                        _multiplierFactor = (lampData.Module.Channels.Sum((channel => channel.Lamp.LampData.Flux)) / 1000) * nolamps;

                                        // After the first written file of the run, names get the
                                        // running count as suffix, so "ABC-7" becomes "ABC-7-2"
                                        // when two files were written before.
                                        if (_fileCount > 0)
                                        {
                                            name = Helper.CreateProperFileName(fileNameWithoutExt + "-" + _fileCount);
                                        }
                                        var writeFallback = false;
                                        // A lamp may replace the LEO photometry only when both the
                                        // LEO and the equipment allow it. The sources are then
                                        // tried in order: equipment file, the module's first
                                        // geometry LDC, then one file per channel.
                                        if (leo.LightEmittingSurface.LampCanOverridePhotometry && lampData.Equip.LampCanOverridePhotometry)
                                        {
                                            // The equipment's own photometry file wins over all
                                            // other sources.
                                            if (lampData.Equip.PhotometryFile != null)
                                            {
                                                List<LampData> lampDatas = new List<LampData>();
                                                lampDatas.Add(lampData);
                                                // writeFallback is set even if this write fails, so
                                                // the LEO's LDC is not used as a fallback once an
                                                // override source exists.
                                                if (WritePhotometricFile(lampData.Equip.PhotometryFile, targetDir, fileType, name, values, manufName, article.GetName(0), article.GetNumber(0), lampDatas, hasModel, article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                                    _fileCount++;
                                                writeFallback = true;
                                            }
                                            else if (leo.LampData?.Module?.Geometries?.Cast<PhotometricGeometry>().FirstOrDefault()?.LDC != null)
                                            {
                                                List<LampData> lampDatas = new List<LampData>();
                                                lampDatas.Add(lampData);
                                                if (WritePhotometricFile(leo.LampData?.Module?.Geometries?.Cast<PhotometricGeometry>().FirstOrDefault()?.LDC, targetDir, fileType, name, values, manufName, article.GetName(0), article.GetNumber(0), lampDatas, hasModel, article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                                    _fileCount++;
                                                writeFallback = true;
                                            }
                                            else if (leo.LampData.Module.Channels.TrueForAll((Channel x) => x.Equipment.PhotometryFile != null))
                                            {
                                                // Taken only when every channel's equipment has a
                                                // photometry file; each channel then gets its own
                                                // file.
                                                foreach (var channel in leo.LampData.Module.Channels)
                                                {
                                                    if (_fileCount > 0)
                                                    {
                                                        name = Helper.CreateProperFileName(fileNameWithoutExt + "-" + _fileCount);
                                                    }
                                                    var fakeLampdata = new LampData();
                                                    if (channel.Geometries[0] is Equipment)
                                                    {
                                                        fakeLampdata.Equip = (Equipment)channel.Geometries[0];
                                                        fakeLampdata.Lamp = (LampGeometry)channel.Geometries[1];
                                                    }
                                                    else
                                                    {
                                                        fakeLampdata.Equip = (Equipment)channel.Geometries[1];
                                                        fakeLampdata.Lamp = (LampGeometry)channel.Geometries[0];
                                                    }
                                                    var lampWithChannel = new List<LampData>();
                                                    lampWithChannel.Add(fakeLampdata);
                                                    // The multiplier uses only this channel's lamp flux.
                                                    // For example, 800 lm with 2 lamps gives 1.6.
                                                    _multiplierFactor = (channel.Lamp.LampData.Flux / 1000) * nolamps;
                                                    // TotalLoad is temporarily set to the channel lamp's
                                                    // power, so the written wattage belongs to this
                                                    // channel alone. The original value is put back
                                                    // after the write.
                                                    var loadBackup = channel.Equipment.TotalLoad;
                                                    channel.Equipment.TotalLoad = channel.Lamp.LampData.Power;
                                                    if (WritePhotometricFile(channel.Equipment.PhotometryFile, targetDir, fileType, name, values, manufName, article.GetName(0), article.GetNumber(0), lampWithChannel, hasModel, article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                                        _fileCount++;
                                                    writeFallback = true;
                                                    channel.Equipment.TotalLoad = loadBackup;
                                                }
                                            }
                                        }
                                        // Without an override source, the LEO's own LDC is written
                                        // with this lamp data.
                                        if (!writeFallback)
                                        {
                                            var lampDatas = new List<LampData>();
                                            lampDatas.Add(lampData);
                                            if (WritePhotometricFile(leo.LightEmittingSurface.LDC, targetDir, fileType, name, values, manufName, article.GetName(0), article.GetNumber(0), lampDatas, hasModel, article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                                _fileCount++;
                                        }
                                        // Reset after every lamp so that the next write does not
                                        // inherit the factor.
                                        _multiplierFactor = 0;
                                    }
                                }
                                else if (lamps.Count != 0)
                                {
                                    // Plain-lamp branch: the LEO's LDC is written once, with every
                                    // plain lamp as a lamp set.
                                    if (lamps != null && lamps.Count > 0 && lamps[0] != null && lamps[0].Equip != null)
                                        nolamps = lamps[0].Equip.NoLamps;

                                    // Only the first lamp's flux sets the multiplier. This line
                                    // needs a Lamp with LampData on lamps[0].
                                    _multiplierFactor = lamps[0].Lamp.LampData.Flux / 1000 * nolamps;
                                    // This branch adds no "-n" suffix. The name is the base name
                                    // unless an earlier branch of this LEO changed it.
                                    if (WritePhotometricFile(leo.LightEmittingSurface.LDC, targetDir, fileType, name, values, manufName, article.GetName(0), article.GetNumber(0), lamps, hasModel, article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                        _fileCount++;
                                    _multiplierFactor = 0;
                                }
                                else
                                {
                                    // No plain lamps: the first lamp with its own photometry, or
                                    // the first entry with a module, is borrowed as the lamp set
                                    // for the LEO's LDC.
                                    if (lampsWithLdc != null && lampsWithLdc.Count > 0 && lampsWithLdc[0] != null && lampsWithLdc[0].Lamp != null && lampsWithLdc[0].Lamp.LampData != null)
                                    {
                                        // Adding to lamps also changes the list that the
                                        // lampsWithLdc loop below reads, because both come from
                                        // FillValues.
                                        lamps.Add(lampsWithLdc[0]);
                                    }
                                    else if (lampsWithLdc != null && lampsWithLdc.Count > 0 && lampsWithLdc[0] != null && lampsWithLdc[0].Module != null)
                                    {
                                        lamps.Add(lampsWithLdc[0]);
                                    }
                                    if (lamps != null && lamps.Count > 0 && lamps[0] != null && lamps[0].Equip != null)
                                        nolamps = lamps[0].Equip.NoLamps;

                                    // A zero or missing flux leaves the multiplier at 0 instead of
                                    // computing a zero factor.
                                    if (lamps != null && lamps.Count > 0 && lamps[0].Lamp != null && lamps[0].Lamp.LampData != null && (lamps[0].Lamp.LampData.Flux > 0))
                                    {
                                        _multiplierFactor = (lamps[0].Lamp.LampData.Flux / 1000) * nolamps;
                                    }
                                    else
                                    {
                                        _multiplierFactor = 0;

                                    }

                                    // Writes the LEO's own LDC once. lamps may still be empty
                                    // here, and the LDT writer then keeps the file's original lamp
                                    // sets.
                                    if (WritePhotometricFile(leo.LightEmittingSurface.LDC, targetDir, fileType, name, values, manufName, article.GetName(0), article.GetNumber(0),
                                        lamps, hasModel, article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                        _fileCount++;
                                    _multiplierFactor = 0;
                                }

                                // When the LEO does not allow lamp overrides, no extra per-lamp or
                                // per-equipment files are written.
                                if (!leo.LightEmittingSurface.LampCanOverridePhotometry)
                                {
                                    continue;
                                }

                                // Each lamp that brings its own photometry gets an extra file with
                                // that photometry.
                                if (lampsWithLdc.Count > 0)
                                {
                                    foreach (var ldiWithLdc in lampsWithLdc)
                                    {
                                        // LEOs whose LDC has no file name get no extra lamp files.
                                        if (leo.LightEmittingSurface.LDC.FileName != null)
                                        {
                                            // Skips a lamp whose photometry file name equals the
                                            // LEO's LDC file name, so the same photometry is not
                                            // exported twice.
                                            if (leo.LightEmittingSurface.LDC.FileName !=
                                                ldiWithLdc?.Lamp?.PhotometryFile.FileName)
                                            {
                                                // Extra files get the running-count suffix, for
                                                // example "ABC-7-3".
                                                if (_fileCount > 0)
                                                {
                                                    name = Helper.CreateProperFileName(fileNameWithoutExt + "-" + _fileCount);
                                                }

                                                // The factor is the lamp's flux times the LEO lamp
                                                // count, for example 1200 lm × 2 / 1000 = 2.4, or 0
                                                // when the flux is missing.
                                                if (ldiWithLdc != null && ldiWithLdc.Lamp != null && ldiWithLdc.Lamp.LampData != null && ((ldiWithLdc.Lamp.LampData.Flux > 0)))
                                                {
                                                    _multiplierFactor = (ldiWithLdc.Lamp.LampData.Flux / 1000) * nolamps;
                                                }
                                                else
                                                {
                                                    _multiplierFactor = 0;
                                                }
                                                // Writes the lamp's own photometry with that lamp
                                                // alone as the lamp set.
                                                if (WritePhotometricFile(ldiWithLdc.Lamp.PhotometryFile, targetDir, fileType, name, values, manufName,
                                                    article.GetName(0), article.GetNumber(0), new List<LampData>() { ldiWithLdc }, hasModel,
                                                    article.GetDescription(0), rotateIES, wallMount, isOverridden, nolamps, rotation, leoIndex, writeModifiedByDial))
                                                    _fileCount++;
                                                _multiplierFactor = 0;
                                            }
                                        }
                                    }
                                }

                                // Each equipment with its own photometry gets an extra file, with
                                // all lamps that share the equipment as lamp sets.
                                if (equipmentWithLdc.Count > 0)
                                {
                                    // Groups the equipment entries by Equip.ID. Two entries with
                                    // the same equipment ID give one list of two lamp sets.
                                    var dic = GetLampsOfEquipments(equipmentWithLdc);
                                    var handledEquipments = new List<int>();
                                    foreach (var equipmentLdi in equipmentWithLdc)
                                    {
                                        // Lamp count of this entry's equipment, passed as noLamps
                                        // to the writer. The multiplier below still uses nolamps.
                                        var nolampss = 1;
                                        if (equipmentLdi != null && equipmentLdi.Equip != null)
                                        {
                                            nolampss = equipmentLdi.Equip.NoLamps;
                                        }
                                        // handledEquipments is checked here but never filled, so
                                        // every entry is processed, including entries that share
                                        // an equipment ID.
                                        if (!handledEquipments.Contains(equipmentLdi.Equip.ID))
                                        {
                                            if (_fileCount > 0)
                                            {
                                                name = Helper.CreateProperFileName(fileNameWithoutExt + "-" + _fileCount);
                                            }
                                            // Always true for entries from equipmentWithLdc,
                                            // because the dictionary was built from that same
                                            // list.
                                            if (dic.ContainsKey(equipmentLdi.Equip.ID))
                                            {
                                                // Requires the entry's Lamp and LampData. The
                                                // multiplier uses the LEO-level lamp count.
                                                _multiplierFactor = (equipmentLdi.Lamp.LampData.Flux / 1000) * nolamps;
                                                if (WritePhotometricFile(equipmentLdi.Equip.PhotometryFile, targetDir, fileType, name, values, manufName,
                                                article.GetName(0), article.GetNumber(0), dic[equipmentLdi.Equip.ID], hasModel,
                                                article.GetDescription(0), rotateIES, wallMount, isOverridden, nolampss, rotation, leoIndex, writeModifiedByDial))
                                                    _fileCount++;
                                                _multiplierFactor = 0;
                                            }

                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Any exception for this LEO is recorded under the current target
                                // name. The loop then goes on with the next LEO.
                                AddError(name, e);
                            }
                        }
                    }
                }
            }
            // Closing is skipped when the connection is not open, so this call is harmless when
            // nothing was opened.
            CloseCon();
            // Counts successful writes of the whole run. Writes that were skipped or failed are
            // not counted.
            return _fileCount;
        }

        /// <summary>
        /// Replaces each supported placeholder with article data. For example,
        /// "&lt;Manufacturer_Name&gt;_&lt;Article_Number&gt;" with manufacturer "Mfr" and number
        /// "A-100" gives "Mfr_A-100" before CreateProperFileName processes it. Unknown placeholders
        /// stay in the name as written.
        /// </summary>
        private string CreateFromFileNamePattern(Article article)
        {
            return Helper.CreateProperFileName(_fileNamePattern.Replace("<Manufacturer_Name>", article.Manufacturer)
                .Replace("<Article_ID>", article.ID.ToString())
                .Replace("<Article_Name>", article.GetName(0))
                .Replace("<Article_Number>", article.GetNumber(0))
                .Replace("<Article_Identifier>", article.InternalIdentifier));
        }

        private string GetValidFileName(string fileNameWithoutExt)
        {
            // Removes backslashes only, for example "A\B" becomes "AB". Forward slashes and other
            // characters are left unchanged.
            fileNameWithoutExt = fileNameWithoutExt.Replace("\\\\", "");
            fileNameWithoutExt = fileNameWithoutExt.Replace("\\", "");
            return fileNameWithoutExt;
        }

        private void AddError(string fileName, Exception exception)
        {
            // LastException always takes the newest exception, even when the key already exists.
            // WritePhotometricFile passes null, which also clears it.
            LastException = exception;
            // The first error per key wins, so later failures for the same file name are dropped
            // instead of throwing on a duplicate key.
            if (!_errors.ContainsKey(fileName))
            {
                _errors.Add(fileName, exception);
            }
        }

        #region Private static methods

        /// <summary>
        /// This method is used to make a Dictionary with a list of relative lampdata to a key (lamp_data_id).
        /// </summary>
        /// <param name="equipmentsWithLdc"></param>
        /// <returns></returns>
        public static Dictionary<int, List<LampData>> GetLampsOfEquipments(List<LampData> equipmentsWithLdc)
        {
            // Groups lamp data by Equip.ID and drops repeated references to the same LampData.
            // Every entry needs a non-null Equip. A null input list gives an empty dictionary.
            var returnDic = new Dictionary<int, List<LampData>>();
            if (equipmentsWithLdc != null)
            {
                foreach (var ldi in equipmentsWithLdc)
                {
                    // Existing key: append unless the same LampData is already there. A null list
                    // stored under the key is replaced by a new one-element list.
                    if (returnDic.ContainsKey(ldi.Equip.ID))
                    {
                        if (returnDic[ldi.Equip.ID] != null)
                        {
                            if (!returnDic[ldi.Equip.ID].Contains(ldi))
                            {
                                returnDic[ldi.Equip.ID].Add(ldi);
                            }
                        }
                        else
                        {
                            returnDic[ldi.Equip.ID] = new List<LampData> { ldi };
                        }
                    }
                    else
                    {
                        // First entry for an equipment ID starts a new list.
                        returnDic.Add(ldi.Equip.ID, new List<LampData> { ldi });
                    }
                }
            }
            return returnDic;
        }

        /// <summary>
        /// This method gets the complete file version e.g. 1.1.1.2
        /// </summary>
        /// <param name="path">This is the path to the file. For .exe or .dll this can easily be fetched using Assembly.GetExecutingAssembly().Location </param>
        /// <returns>Filename, or empty string if file does not exist.</returns>
        public static string GetFileVersion(string path)
        {
            // Returns an empty string instead of throwing when the path does not exist, for
            // example when the assembly location is empty.
            if (!System.IO.File.Exists(path))
            {
                return string.Empty;
            }
            // Reads the FileVersion resource. A file without version info gives an empty string.
            var versionInfo = FileVersionInfo.GetVersionInfo(path);
            return versionInfo.FileVersion ?? string.Empty;
        }

        /// <summary>
        /// Turns sizes into LM-63 form, where negative width and length mark a round opening. The
        /// first matching branch wins. Example: isRound 1, width 0, length 0.2, height 0 gives
        /// width -0.2 and length -0.2. Example: isRound 0, width 0, length 0.3 gives a square 0.3 ×
        /// 0.3.
        /// </summary>
        private static void DoIESDimensions(ref double width, ref double length, ref double height, double isRound, bool rotateIes)
        {
            // Round with no width and no height: the length becomes both diameter fields.
            if (isRound == 1 && width == 0 && height == 0)
            {
                length = Math.Abs(length);
                width = -length;
                length = -length;
            }
            else if ((isRound == 1 && width == 0) || (isRound == 1 && length == 0 && rotateIes))
            {
                // Round with no width, or with no length when rotated: the one nonzero size
                // becomes both negative fields. Both sizes zero leaves them unchanged.
                if (length != 0)
                {
                    length = Math.Abs(length);
                    width = -length;
                    length = -length;
                }
                else if (width != 0)
                {
                    width = Math.Abs(width);
                    length = -width;
                    width = -width;
                }
            }
            else if (isRound == 1 && width > 0 && length == 0)
            {
                length = -width;
                width = -width;
            }
            else if (isRound == 1 && width == 0 && length > 0)
            {
                width = -length;
                length = -length;
            }
            else if (isRound == 1 && width > 0 && length > 0)
            {
                width = -width;
                length = -length;
            }
            else if (isRound == 0 && width == 0 && length > 0)
            {
                // Not round and one size missing: the other size is copied, giving a square
                // opening.
                width = length;
            }
            else if (isRound == 0 && width > 0 && length == 0)
            {
                length = width;
            }
        }

        /// <summary>
        /// Matches any line starting with TILT, in any case, for example "TILT=NONE" or
        /// "tilt=include".
        /// </summary>
        private static bool TiltLineFinder(string line)
        {
            return line.StartsWith("TILT", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Fills the values.
        /// </summary>
        /// <param name="di">The di.</param>
        /// <param name="leo"> The leo. </param>
        /// <param name="wallMount">if set to <c>true</c> [wall mount].</param>
        /// <param name="values">The values.</param>
        /// <param name="lamps"></param>
        /// <param name="lampsWithLdc">List of LampDatas which have own photometries.</param>
        /// <param name="equipmentsWithLdc">List of LampDatas which are of a type of EquipmentClass.</param>
        /// <param name="rotateIes">if set to <c>true</c> [rotate ies].</param>
        public static void FillValues(DataItem di, LEO leo, bool wallMount, out Dictionary<string, double> values, out List<LampData> lamps, out List<LampData> lampsWithLdc, out List<LampData> equipmentsWithLdc, bool rotateIes)
        {
            // Every key starts at 0, so sizes that no source supplies are written as 0. CaseShape
            // is added later by FillDiValues.
            values = new Dictionary<string, double>
            {
                {TextLeoLength, 0},
                {TextLeoWidth, 0},
                {TextCaseLength, 0},
                {TextCaseWidth, 0},
                {TextCaseHeight, 0},
                {TextC0, 0},
                {TextC90, 0},
                {TextC180, 0},
                {TextC270, 0},
                {ConstIsRound, 0},
                {LeoIsRound, 0}
            };
            // All three lists are created new, so every call returns non-null lists even when the
            // LEO has no lamp data.
            lamps = new List<LampData>();
            lampsWithLdc = new List<LampData>();
            equipmentsWithLdc = new List<LampData>();

            // The order matters: FillDiValues returns the length axis that FillLeoValues uses to
            // pick LEO sizes.
            var length = FillDiValues(di, wallMount, ref values);
            FillLeoValues(leo, length, ref values, rotateIes);
            // Lamp data is split into plain lamps and lamps with their own photometry. Module lamp
            // data always ends up in lamps.
            FillLampLists(leo, ref lamps, ref lampsWithLdc);
            // Entries here may also appear in lamps or lampsWithLdc. ExportPhotometries handles
            // them in a separate pass.
            FillLdcEquipmentList(leo, ref equipmentsWithLdc);
        }

        /// <summary>
        /// Main lamp data is handled first, then the optional ones, so lamps[0] is the main lamp
        /// whenever it is a plain lamp.
        /// </summary>
        private static void FillLampLists(LEO leo, ref List<LampData> lamps, ref List<LampData> lampsWithLdc)
        {
            if (leo != null)
            {
                // Main lamp data without equipment is ignored entirely.
                if (leo.LampData?.Equip != null)
                {
                    if (leo.LampData?.Lamp != null)
                    {
                        // A main lamp counts as having its own photometry only when the LEO allows
                        // overrides, the lamp has a photometry file, and the equipment allows
                        // overrides.
                        if ((leo.LightEmittingSurface.LampCanOverridePhotometry) &&
                        (leo.LampData.Lamp.PhotometryFile != null) &&
                          leo.LampData.Equip.LampCanOverridePhotometry)
                        {
                            lampsWithLdc.Add(leo.LampData);
                        }
                        else
                        {
                            lamps.Add(leo.LampData);
                        }
                    }
                    else if (leo.LampData.Module!= null)
                    {
                        // Main lamp data without a lamp but with a module goes to lamps.
                        FillLampListsWithModules(leo.LampData,
                        leo.LightEmittingSurface.LampCanOverridePhotometry,
                        leo.LampData.Equip.LampCanOverridePhotometry, ref lamps, ref lampsWithLdc);       
                    }
                }

                // Optional lamp data is sorted too. Here the LEO's override flag is not checked,
                // only the equipment's, and ldo.Equip must not be null.
                if (leo.LampDataOptionals != null)
                {
                    foreach (var ldo in leo.LampDataOptionals)
                    {
                        if (ldo != null)
                        {
                            if (ldo.Lamp != null)
                            {
                                // Optional lamps without their own file, or with equipment that
                                // forbids overriding, count as plain lamps.
                                if ((ldo.Lamp.PhotometryFile == null) || !ldo.Equip.LampCanOverridePhotometry)
                                {
                                    lamps.Add(ldo);
                                }
                                else
                                {
                                    lampsWithLdc.Add(ldo);
                                }
                            }
                            else if (ldo.Module != null)
                            {
                                // Optional module lamp data goes to lamps as well.
                                FillLampListsWithModules(ldo, leo.LightEmittingSurface.LampCanOverridePhotometry, ldo.Equip.LampCanOverridePhotometry,
                                    ref lamps, ref lampsWithLdc);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds lamp data with a module to lamps. The two override flags do not affect the result.
        /// </summary>
        private static void FillLampListsWithModules(LampData lampData, bool leoLetOverwrite, bool equipmentCanOverwrite, ref List<LampData> lamps, ref List<LampData> lampsWithLdc)
        {
            if (lampData.Module != null)
            {
                lamps.Add(lampData);
            }
        }

        private static double CalculateLampFluxForLampsWithModules(List<LampData> lamps)
        {
            double lampFlux = 0;
            if (lamps != null && lamps[0].Module != null)
            {
                var channels = lamps?[0].Module.Channels;
                foreach (var channel in channels)
                {
                    int numberOfLamps = 0;
                    double lampFluxPerLamp = 0;
                    foreach (var channelGeometry in channel.Geometries)
                    {
                        if (channelGeometry as Equipment != null)
                        {
                            numberOfLamps = ((Equipment)channelGeometry).NoLamps;
                        }
                        if(channelGeometry as LampGeometry != null && (channelGeometry as LampGeometry).LampData!=null)
                        {
                            lampFluxPerLamp = ((LampGeometry) channelGeometry).LampData.Flux;
                        }
                    }

                    lampFlux = lampFlux + numberOfLamps * lampFluxPerLamp;
                }
            }
            return lampFlux; 
        }

        private static double CalculateLampFlux(LampData ld)
        {
            double lampFlux = 0;
            if (ld != null)
            {
                int num = 0;
                if (ld.Module != null && ld.Module.Geometries != null)
                {
                    num = ld.Module.Geometries.OfType<Equipment>().FirstOrDefault()?.NoLamps ?? 1;

                    lampFlux = ld.Module.Geometries.OfType<LampGeometry>().Sum(lampGeometry => lampGeometry.LampData?.Flux ?? 0) * num;
                }
            }

            return lampFlux;
        }

        /// <summary>
        /// Fills the LDC equipment list.
        /// </summary>
        /// <param name="leo">The leo.</param>
        /// <param name="equipmentsWithLdc">The equipments with LDC.</param>
        private static void FillLdcEquipmentList(LEO leo, ref List<LampData> equipmentsWithLdc)
        {
            // The main lamp data counts only with both Lamp and Equip set, an equipment photometry
            // file, and both override flags true.
            if ((leo.LampData != null) && (leo.LampData.Lamp != null) && (leo.LampData.Equip != null))
            {
                if ((leo.LampData.Equip.PhotometryFile != null) && leo.LampData.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                {
                    equipmentsWithLdc.Add(leo.LampData);
                }
            }

            if (leo.LampDataOptionals != null)
            {
                foreach (var ldo in leo.LampDataOptionals)
                {
                    // Optional entries need no Lamp here, but ldo.Equip must not be null.
                    if ((ldo != null) && (ldo.Equip.PhotometryFile != null) && ldo.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                    {
                        equipmentsWithLdc.Add(ldo);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the LEO values.
        /// </summary>
        /// <param name="leo"> The leo. </param>
        /// <param name="length">The length.</param>
        /// <param name="values">The values.</param>
        /// <param name="rotateIes">if set to <c>true</c> [rotate ies].</param>
        private static void FillLeoValues(LEO leo, string length, ref Dictionary<string, double> values, bool rotateIes)
        {
            // Reset first, so a non-round LEO stays 0 even when the dictionary came from
            // elsewhere.
            values[LeoIsRound] = 0;
            // The round flag comes from GeoData.Shape2D, while the size selection below uses
            // LightEmittingSurface.Shape2D; the two properties are tested separately.
            if (leo.LightEmittingSurface.GeoData.Shape2D == 2)
            {
                values[LeoIsRound] = 1;
            }

            // Only for Shape2D 1 does the length axis pick the sizes. Otherwise width is cleared
            // and the fallbacks below choose both sizes.
            if (leo.LightEmittingSurface.Shape2D == 1)
            {
                // FillDiValues always returns "Y", so in practice only the first case runs.
                switch (length)
                {
                    case "Y":
                        // Length is SizeY, and width is SizeX, or SizeZ when SizeX is 0. For
                        // example, X 0, Y 1.2, Z 0.05 gives 1.2 × 0.05.
                        values[TextLeoLength] = leo.LightEmittingSurface.SizeY;
                        values[TextLeoWidth] = leo.LightEmittingSurface.SizeX == 0
                            ? leo.LightEmittingSurface.SizeZ
                            : leo.LightEmittingSurface.SizeX;
                        break;

                    case "X":
                        values[TextLeoLength] = leo.LightEmittingSurface.SizeX;
                        values[TextLeoWidth] = leo.LightEmittingSurface.SizeY == 0
                            ? leo.LightEmittingSurface.SizeZ
                            : leo.LightEmittingSurface.SizeY;
                        break;

                    case "Z":
                        values[TextLeoLength] = leo.LightEmittingSurface.SizeZ;
                        values[TextLeoWidth] = leo.LightEmittingSurface.SizeX == 0
                            ? leo.LightEmittingSurface.SizeY
                            : leo.LightEmittingSurface.SizeX;
                        break;
                }
            }
            else
            {
                // Length keeps its value from the dictionary, normally 0, so the fallback below
                // picks it.
                values[TextLeoWidth] = 0;
            }
            // Picks a nonzero axis that differs from the width, or one that equals another axis.
            // Example: X 0.3, Y 0.3, Z 0 gives length 0.3 from SizeX, and the width fallback then
            // also gives 0.3.
            if (values[TextLeoLength] == 0)
            {
                if ((leo.LightEmittingSurface.SizeZ != 0 && values[TextLeoWidth] != leo.LightEmittingSurface.SizeZ) ||
                    (leo.LightEmittingSurface.SizeZ != 0 && (leo.LightEmittingSurface.SizeZ == leo.LightEmittingSurface.SizeY || leo.LightEmittingSurface.SizeZ == leo.LightEmittingSurface.SizeX)))
                {
                    values[TextLeoLength] = leo.LightEmittingSurface.SizeZ;
                }
                else if ((leo.LightEmittingSurface.SizeX != 0 && values[TextLeoWidth] != leo.LightEmittingSurface.SizeX) ||
                         (leo.LightEmittingSurface.SizeX != 0 && (leo.LightEmittingSurface.SizeX == leo.LightEmittingSurface.SizeY || leo.LightEmittingSurface.SizeX == leo.LightEmittingSurface.SizeZ)))
                {
                    values[TextLeoLength] = leo.LightEmittingSurface.SizeX;
                }
                else
                {
                    values[TextLeoLength] = leo.LightEmittingSurface.SizeY;
                }
            }

            // Same selection as for the length, now compared with the chosen length. If no axis
            // qualifies, SizeY is used even when it is 0.
            if (values[TextLeoWidth] == 0)
            {
                if ((leo.LightEmittingSurface.SizeZ != 0 && values[TextLeoLength] != leo.LightEmittingSurface.SizeZ) ||
                    (leo.LightEmittingSurface.SizeZ != 0 && (leo.LightEmittingSurface.SizeZ == leo.LightEmittingSurface.SizeY || leo.LightEmittingSurface.SizeZ == leo.LightEmittingSurface.SizeX)))
                {
                    values[TextLeoWidth] = leo.LightEmittingSurface.SizeZ;
                }
                else if ((leo.LightEmittingSurface.SizeX != 0 && values[TextLeoLength] != leo.LightEmittingSurface.SizeX) ||
                         (leo.LightEmittingSurface.SizeX != 0 && (leo.LightEmittingSurface.SizeX == leo.LightEmittingSurface.SizeY || leo.LightEmittingSurface.SizeX == leo.LightEmittingSurface.SizeZ)))
                {
                    values[TextLeoWidth] = leo.LightEmittingSurface.SizeX;
                }
                else
                {
                    values[TextLeoWidth] = leo.LightEmittingSurface.SizeY;
                }
            }

            // Swaps length and width, for example 1.2 × 0.1 becomes 0.1 × 1.2. This is only on
            // when the target is IES and rotateIES was requested.
            if (rotateIes)
            {
                var length2 = values[TextLeoLength];
                values[TextLeoLength] = values[TextLeoWidth];
                values[TextLeoWidth] = length2;
            }


            // Without C heights, all four values stay 0.
            if (leo.LightEmittingSurface.CHeights != null)
            {
                values[TextC0] = leo.LightEmittingSurface.CHeights.HeightC0;
                values[TextC90] = leo.LightEmittingSurface.CHeights.HeightC90;
                values[TextC180] = leo.LightEmittingSurface.CHeights.HeightC180;
                values[TextC270] = leo.LightEmittingSurface.CHeights.HeightC270;
            }
        }

        /// <summary>
        /// Fills the DI values.
        /// </summary>
        /// <param name="di">The di.</param>
        /// <param name="wallMount">if set to <c>true</c> [wall mount].</param>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        private static string FillDiValues(DataItem di, bool wallMount, ref Dictionary<string, double> values)
        {
            // Shape3D is stored unconverted. Only the LDT writer receives it.
            values[CaseShape] = di.Geo.Shape3D;
            // Always returns "Y". FillLeoValues relies on this to read SizeY as the LEO length.
            var length = "Y";

            // The axes are renamed on purpose: x takes SizeY and y takes SizeX, so the case length
            // is always the model's Y size.
            var x = di.Geo.SizeY;
            var y = di.Geo.SizeX;
            var z = di.Geo.SizeZ;
            // Wall-mounted: the model's X size becomes the case height, and Z becomes the width.
            // For example, X 0.6, Y 1.2, Z 0.1 gives length 1.2, height 0.6 and width 0.1.
            if (wallMount)
            {
                values[TextCaseLength] = x;
                values[TextCaseHeight] = y;
                // Shape3D 8, 32 or 128 counts as round when wall-mounted. The width is then 0, and
                // the writers use the length as the diameter.
                switch (di.Geo.Shape3D)
                {
                    case 8:
                    case 32:
                    case 128:
                        values[ConstIsRound] = 1;
                        values[TextCaseWidth] = 0;
                        break;

                    default:
                        values[ConstIsRound] = 0;
                        values[TextCaseWidth] = z;
                        break;
                }
            }
            else
            {
                // Not wall-mounted: Z is the height and X the width.
                values[TextCaseLength] = x;
                values[TextCaseHeight] = z;
                // Here Shape3D 2, 8 or 16 counts as round. This set differs from the wall-mounted
                // one.
                switch (di.Geo.Shape3D)
                {
                    case 2:
                    case 8:
                    case 16:
                        values[ConstIsRound] = 1;
                        values[TextCaseWidth] = 0;
                        break;

                    default:
                        values[ConstIsRound] = 0;
                        values[TextCaseWidth] = y;
                        break;
                }
            }
            return length;
        }

        /// <summary>
        /// Picks the one C height written into IES. C0 is used only if it is positive and another
        /// height is positive too. Otherwise the first positive of C90, C180, C270 is used, else 0.
        /// Examples: (0.05, 0.05, 0, 0) gives 0.05, and (0.05, 0, 0, 0) gives 0.
        /// </summary>
        private double GetCHeightForIES(double heightC0, double heightC90, double heightC180, double heightC270)
        {
            if (heightC0 > 0)
            {
                if (heightC90 > 0 || heightC180 > 0 || heightC270 > 0)
                {
                    return heightC0;
                }
            }

            if (heightC90 > 0)
            {
                return heightC90;
            }

            if (heightC180 > 0)
            {
                return heightC180;
            }

            return heightC270 > 0 ? heightC270 : 0;
        }

        /// <summary>
        /// Writes the photometric file.
        /// </summary>
        /// <param name="ldc">The LDC.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <param name="fileNameWithoutExt">The file name withou ext.</param>
        /// <param name="values">The values.</param>
        /// <param name="manufName">Name of the manufacturer.</param>
        /// <param name="artName">Name of the art.</param>
        /// <param name="artNo">The art no.</param>
        /// <param name="lamps">The lamps.</param>
        /// <param name="hasModel">if set to <c>true</c> [has model].</param>
        /// <param name="description">The description.</param>
        /// <param name="rotateIes">if set to <c>true</c> [rotate ies].</param>
        /// <param name="wallmount">if set to <c>true</c> [wallmount].</param>
        /// <param name="useModelLeoSize"> Determines to use the LEO size of the model. </param>
        /// <param name="noLamps">Number of lamps per luminaire.</param>
        /// <param name="writeModifiedByDial">
        /// Describes if a line will be written to the file saying that it has been modified by the photometry export module.
        /// </param>
        /// <returns></returns>
        private bool WritePhotometricFile(File ldc, string targetDir, PhotometryType outputType, string fileNameWithoutExt, IDictionary<string, double> values, string manufName, string artName, string artNo, List<LampData> lamps, bool hasModel, string description, bool rotateIes, bool wallmount, bool useModelLeoSize, int noLamps, int rotation, int leoIndex, bool writeModifiedByDial = true)
        {
            // Runs before format detection, so the correction is done on the source content before
            // any conversion.
            CorrectWrongConversionFromRelativeToAbsolute(ldc);
            bool success = false;
            // Detected after the correction, because the correction may re-export the content.
            var currentType = TestPhotometry(ldc);
            // Base path only. A trailing backslash is trimmed before combining, and the extension
            // is added where a file is written or an error is recorded.
            var filePath = System.IO.Path.Combine(targetDir.TrimEnd('\\'), fileNameWithoutExt);
            var fileExt = string.Empty;

            // Computed once for every output type, but only the IES writers use it.
            var cheight = GetCHeightForIES(values[TextC0], values[TextC90], values[TextC180], values[TextC270]);
            switch (outputType)
            {
                case PhotometryType.LDT:
                    fileExt = "ldt";
                    // Becomes true when an IES source has a negative lumen-per-lamp value, which
                    // LM-63 uses for absolute photometry. The LDT writer then treats the result as
                    // absolute.
                    bool wrongConversionFromRelativeToAbsolute = false;

                    if (currentType == PhotometryType.IES)
                    {
                        var tools = new PhotometricIESFunctions();
                        var lines = Encoding.UTF8.GetString(ldc.BinaryContent).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                        // The content is split again as UTF-8 here, independent of the ASCII
                        // decoding used by TestPhotometry.
                        wrongConversionFromRelativeToAbsolute = tools.GetLampLumen(lines) < 0;
                    }

                    // Any non-LDT source, IES included, is converted in place. A failed conversion
                    // leaves the content as it is, and the LDT writer then rejects it.
                    if (currentType != outputType)
                    {
                        ConvertToLDT(ref ldc);
                        
                    }
                    // Returns false without writing when the content is still not LDT.
                    success = WritePhotometryToLDT(ldc, values[TextLeoLength], values[TextLeoWidth], values[TextCaseLength], values[TextCaseWidth], values[TextCaseHeight], values[TextC0], values[TextC90], values[TextC180], values[TextC270], manufName, artName, artNo, fileNameWithoutExt, targetDir, lamps, hasModel, values[ConstIsRound], wallmount, rotateIes, useModelLeoSize, values[LeoIsRound], values[CaseShape], rotation, wrongConversionFromRelativeToAbsolute, leoIndex, _useLeoSpapeAsCaseShape, writeModifiedByDial);

                    break;

                case PhotometryType.IES:
                    fileExt = "ies";
                    // Stays false when the source is already IES. It then tells the IES writer
                    // that intensities still need scaling.
                    var convertedAndValuesAdapted = false;

                    if (currentType != PhotometryType.IES)
                    {
                        // Converts through LDT, scaled by _multiplierFactor, with three decimals
                        // in the intensities.
                        convertedAndValuesAdapted = ConvertToIES(ref ldc, "#0.000");
                    }

                    // For an IES target, the LEO round flag is passed as isRound, whereas the NONE
                    // path passes the case round flag.
                    success = WritePhotometryToIES(ldc, values[TextLeoLength], values[TextLeoWidth], cheight, values[LeoIsRound], manufName, artName, artNo, fileNameWithoutExt, targetDir, lamps, hasModel, description, rotateIes, wallmount, useModelLeoSize, noLamps,  convertedAndValuesAdapted, rotation, leoIndex, writeModifiedByDial);

                    break;

                // NONE keeps the source format. Any other detected type falls through with success
                // false.
                case PhotometryType.NONE:
                    switch (currentType)
                    {
                        case PhotometryType.LDT:
                            fileExt = "ldt";
                            
                            // The case width is passed where WritePhotometryToLDT expects the
                            // shape argument.
                            success = WritePhotometryToLDT(ldc, values[TextLeoLength], values[TextLeoWidth], values[TextCaseLength], values[TextCaseWidth], values[TextCaseHeight], values[TextC0], values[TextC90], values[TextC180], values[TextC270], manufName, artName, artNo, fileNameWithoutExt, targetDir, lamps, hasModel, values[ConstIsRound], wallmount, rotateIes, useModelLeoSize, values[LeoIsRound], values[TextCaseWidth], rotation, false, leoIndex, _useLeoSpapeAsCaseShape, writeModifiedByDial);
                            break;

                        case PhotometryType.IES:
                            fileExt = "ies";

                            //IES do not have any caseWidth, only a caseLength, so the length-width of the leo has to be set to 0,
                            //because IES-packages are only able to read a caselength, if there is no width.
                            if (values[TextCaseWidth] == 0)
                            {
                                values[TextLeoWidth] = 0;
                            }

                            if (values[TextCaseLength] == 0)
                            {
                                values[TextLeoLength] = 0;
                            }

                            // Source IES stays IES. The intensities are still rescaled by the
                            // writer because convertedAndValuesAdapted is false.
                            success = WritePhotometryToIES(ldc, values[TextLeoLength], values[TextLeoWidth], cheight, values[ConstIsRound], manufName, artName, artNo, fileNameWithoutExt, targetDir, lamps, hasModel, description, rotateIes, wallmount, useModelLeoSize, noLamps, false, rotation, leoIndex, writeModifiedByDial);

                            break;

                        case PhotometryType.TM14:
                            fileExt = "cib";
                            // TM14 and LTLI are copied byte for byte. Success is only whether the
                            // file exists afterwards.
                            Helper.Bytes2File(ldc.BinaryContent, filePath + ".cib");
                            success = System.IO.File.Exists(filePath + ".cib");

                            break;

                        case PhotometryType.LTLI:
                            fileExt = "ltl";
                            Helper.Bytes2File(ldc.BinaryContent, filePath + ".ltl");
                            success = System.IO.File.Exists(filePath + ".ltl");

                            break;
                    }

                    break;
            }

            // A failure is recorded with a null exception under the full target path, for example
            // "C:\out\ABC-7.ldt". The extension is empty when no case matched.
            if (!success)
            {
                AddError($"{filePath}.{fileExt}", null);
            }
            else
            {
                // Only the base name without extension is recorded, and only for successful
                // writes.
                ExportedPhotometries.Add(fileNameWithoutExt);
            }
            return success;
        }

        private void CorrectWrongConversionFromRelativeToAbsolute(File ldc)
        {
            try
            {
                var stream = new MemoryStream(ldc.BinaryContent);
                // Parses the content with intensities returned as factors; the second argument is
                // true.
                IPhotometryData parsed = new PhotometryParser(LorReturnMode.Factor).Parse(stream, true);

                // Only acts when the integrated intensity and the lamp flux differ by more than
                // the 0.005 tolerance argument. Otherwise the content is left untouched.
                if (parsed.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005))
                {
                                parsed.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);

                    var iesExporter = new IesExport(default(ReferenceSystem));
                    var ldtExporter = new LdtExport();
    

                                    // Picks the re-export format from the file name,
                                    // case-insensitively. Any name containing "ldt" is exported as
                                    // LDT, for example "x.LDT", and every other name as IES.
                                    if (ldc.FileName.ToLower().Contains("ldt"))
                    {
                        ldc.BinaryContent = ldtExporter.ExportAsByteArray(parsed, new ASCIIEncoding());
                    }
                    else
                    {
                        ldc.BinaryContent = iesExporter.ExportAsByteArray(parsed, new ASCIIEncoding());
                    }
                }
            }
            catch (Exception e)
            {
                // AddError keeps the first failure under this key, so a second correction failure
                // in the same export does not throw out of this catch.
                AddError("Correction of wrong converted photometry files from relative to absolute", e);
            }
        }

        /// <summary>
        /// Returns false only when a non-LDT source cannot be converted to LDT first. A conversion
        /// that succeeds always returns true.
        /// </summary>
        private static bool ConvertToIES(ref File ldc, string iValuesFormat)
        {
            // The converter below works from LDT content, so IES and other sources go through
            // ConvertToLDT first.
            if (TestPhotometry(ldc) != PhotometryType.LDT)
            {
                if (!ConvertToLDT(ref ldc))
                {
                    return false;
                }
            }
            // iValuesFormat controls the number format of the intensities, for example "#0.000"
            // gives three decimals.
            var converter = new PhotometricConverter();
            converter.IvaluesFormat = iValuesFormat;
            converter.LoadByteArray(ldc.BinaryContent, ldc.FileName);
            // Reads the static multiplier, so callers must set _multiplierFactor before
            // converting. The export loop resets it to 0 after each write.
            converter.MultiplierFactor = _multiplierFactor;
            // Replaces the content with the IES bytes.
            ldc.BinaryContent = converter.ConvertFile(PhotometryType.IES);

            // Returns true once the converter has run.
            return true;
        }

        /// <summary>
        /// Converts to LDT.
        /// </summary>
        /// <param name="ldc">The LDC.</param>
        /// <returns></returns>
        private static bool ConvertToLDT(ref File ldc)
        {
            try
            {
                // Boxed as object because LoadFromSafearray takes the content by ref as object.
                object binaryContent = ldc.BinaryContent;
                var p = new ProductClass();
                p.LoadFromSafearray(ref binaryContent);
                // Only the first light-emitting object of the first data item is converted. Other
                // objects in the source are dropped.
                var le = (ILightEmittingObjDisp7)p.get_DataItem(0).get_LightEmittingObj(0);
                // The light-emitting object saves itself as EULUMDAT bytes. A result that is not a
                // byte array becomes null.
                ldc.BinaryContent = le.SaveAsSafearray(0) as byte[];
                // Null content means failure.
                return ldc.BinaryContent != null;
            }
            catch
            {
                // Any exception, for example from unreadable content, reports failure and leaves
                // the content unchanged.
                return false;
            }
        }

        /// <summary>
        /// Gets the LDT photometry adapted to the given values.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <param name="leoLength">Length of the leo.</param>
        /// <param name="leoWidth">Width of the leo.</param>
        /// <param name="caseLength">Length of the case.</param>
        /// <param name="caseWidth">Width of the case.</param>
        /// <param name="caseHeight">Height of the case.</param>
        /// <param name="c0">The c0.</param>
        /// <param name="c90">The c90.</param>
        /// <param name="c180">The c180.</param>
        /// <param name="c270">The c270.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="artName">Name of the art.</param>
        /// <param name="artNo">The art no.</param>
        /// <param name="targetFileName">Name of the target file.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="lamps">The lamps.</param>
        /// <param name="hasModel">if set to <c>true</c> [has model].</param>
        /// <param name="isRound">if set to <c>1</c> the case is round.</param>
        /// <param name="wallmount">if set to <c>true</c> [wallmount].</param>
        /// <param name="rotateIES">if set to <c>true</c> [rotate ies]</param>
        /// <param name="useModelLeoSize"> Determines to use the LEO size of the model. </param>
        /// <param name="leoIndex"> The index of the leo.</param>
        /// <returns>The content of the LDT file, or null if the photometry is no LDT.</returns>
        public static byte[] GetPhotometryFromLDT(File f, double leoLength, double leoWidth, double caseLength, double caseWidth, double caseHeight, double c0, double c90, double c180, double c270, string manufName, string artName, string artNo, string targetFileName, string targetDir, List<LampData> lamps, bool hasModel, double isRound, bool wallmount, bool rotateIES, bool useModelLeoSize, int leoIndex)
        {
            // Non-LDT input returns null instead of converting.
            if (TestPhotometry(f) != PhotometryType.LDT)
            {
                return null;
            }

            // Decoding as ASCII and normalizing line endings makes CRLF, CR and LF sources index
            // the same way through FixedLdtLines.
            var ldcLines = new List<string>(Encoding.ASCII.GetString(f.BinaryContent).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));
            // The .ldt extension is added case-insensitively, so "x.LDT" stays "x.LDT" and "x"
            // becomes "x.ldt".
            if (!targetFileName.EndsWith(".ldt", StringComparison.CurrentCultureIgnoreCase))
            {
                targetFileName += ".ldt";
            }
            // A null manufacturer is written as an empty line. artName and artNo are written as
            // given.
            ldcLines[(int)FixedLdtLines.ManufName] = manufName ?? string.Empty;
            ldcLines[(int)FixedLdtLines.ArtName] = artName;
            ldcLines[(int)FixedLdtLines.ArtNo] = artNo;
            ldcLines[(int)FixedLdtLines.FileName] = targetFileName;

            // Uses the given sizes when there is no model, or when model LEO sizes are not wanted
            // and both given LEO sizes are nonzero. Otherwise the model is asked.
            if (!hasModel || (!useModelLeoSize && leoLength != 0 && leoWidth != 0))
            {
                // Sizes are converted from metres to whole millimetres, for example 1.2345 becomes
                // "1235".
                ldcLines[(int)FixedLdtLines.CaseLength] = (caseLength * 1000).ToString("0");
                ldcLines[(int)FixedLdtLines.CaseWidth] = (caseWidth * 1000).ToString("0");
                // A round case without height takes its length as the height.
                ldcLines[(int)FixedLdtLines.CaseHeight] = isRound == 1 && caseHeight == 0 ? (caseLength * 1000).ToString("0") : (caseHeight * 1000).ToString("0");
                ldcLines[(int)FixedLdtLines.LeoLength] = (leoLength * 1000).ToString("0");
                ldcLines[(int)FixedLdtLines.LeoWidth] = (leoWidth * 1000).ToString("0");
            }
            else
            {
                double modelCaseLength = 0.0;
                double modelCaseWidth = 0.0;
                double modelCaseHeight = 0.0;
                double modelLeoLength = 0.0;
                double modelLeoWidth = 0.0;

                // When reading the model fails, the size lines keep their values from the source
                // file.
                if (GetCaseAndLeoFromModel(ref modelCaseLength, ref modelCaseWidth, ref modelCaseHeight, ref modelLeoLength, ref modelLeoWidth, wallmount, rotateIES, leoIndex))
                {
                    ldcLines[(int)FixedLdtLines.CaseLength] = (modelCaseLength * 1000).ToString("0");
                    ldcLines[(int)FixedLdtLines.CaseWidth] = (modelCaseWidth * 1000).ToString("0");
                    ldcLines[(int)FixedLdtLines.CaseHeight] = (modelCaseHeight * 1000).ToString("0");
                    // Model LEO sizes are used only when both are nonzero. Otherwise the given LEO
                    // sizes are kept with the model's case.
                    if (modelLeoWidth == 0 || modelLeoLength == 0)
                    {
                        ldcLines[(int)FixedLdtLines.LeoLength] = (leoLength * 1000).ToString("0");
                        ldcLines[(int)FixedLdtLines.LeoWidth] = (leoWidth * 1000).ToString("0");
                    }
                    else
                    {
                        ldcLines[(int)FixedLdtLines.LeoLength] = (modelLeoLength * 1000).ToString("0");
                        ldcLines[(int)FixedLdtLines.LeoWidth] = (modelLeoWidth * 1000).ToString("0");
                    }
                }
            }
            // C heights are always replaced, in millimetres.
            ldcLines[(int)FixedLdtLines.C0] = (c0 * 1000).ToString("0");
            ldcLines[(int)FixedLdtLines.C90] = (c90 * 1000).ToString("0");
            ldcLines[(int)FixedLdtLines.C180] = (c180 * 1000).ToString("0");
            ldcLines[(int)FixedLdtLines.C270] = (c270 * 1000).ToString("0");

            if (lamps != null)
            {
                // The lamp-set count must parse as an integer, for example "1"; a decimal like
                // "1.0" makes Convert.ToInt32 throw.
                var numberLamps = Convert.ToInt32(ldcLines[(int)FixedLdtLines.NumberLamps].Trim());
                // Each lamp set has six lines starting at index 26. They are backed up so that
                // they can be restored when no lamp can be written.
                var lampsBackup = ldcLines.GetRange(26, numberLamps * 6);
                // Removes all original lamp sets before the new ones are inserted.
                ldcLines.RemoveRange(26, numberLamps * 6);
                var insertedLamps = 0;
                foreach (var lampData in lamps)
                {
                    if (lampData.Lamp != null && lampData.Equip != null)
                    {
                        insertedLamps++;
                        // Every set is inserted at index 26 and pushes the previous one down, so
                        // the sets end up in the reverse order of the list.
                        ldcLines.Insert(26, lampData.Equip.NoLamps.ToString("0"));
                        ldcLines.Insert(27, lampData.Lamp.GetName(0));
                        // Total flux of the set is correction factor × lamp count × lamp flux. For
                        // example, 0.9 × 2 × 1000 gives "1800".
                        ldcLines.Insert(28, (lampData.Lamp.LampData.CorrectionFactor * lampData.Equip.NoLamps * lampData.Lamp.LampData.Flux).ToString("0"));
                        ldcLines.Insert(29, lampData.Lamp.GetLampColor(0));
                        ldcLines.Insert(30, lampData.Lamp.LampData.ColorIndex.ToString("0"));
                        ldcLines.Insert(31, lampData.Equip.TotalLoad.ToString("0"));
                    }
                }

                // The count line changes only when at least one lamp with both Lamp and Equip was
                // inserted.
                if (insertedLamps != 0)
                {
                    ldcLines[(int)FixedLdtLines.NumberLamps] = insertedLamps.ToString("0");
                }
                else
                {
                    // No usable lamp: the original sets and count are restored, so the file keeps
                    // its lamp data.
                    ldcLines[(int)FixedLdtLines.NumberLamps] = numberLamps.ToString("0");
                    ldcLines.InsertRange(26, lampsBackup);
                }
            }

            // Every line, the last one included, is ended with CRLF.
            var content = string.Concat(ldcLines.Select(line => line + "\r\n"));
            return StringToByteArray(content);
        }

        private static byte[] StringToByteArray(string str)
        {
            return new ASCIIEncoding().GetBytes(str);
        }

        /// <summary>
        /// Writes the photometry to ldt.
        /// </summary>
        /// <param name="f">The f.</param>
        /// <param name="leoLength">Length of the leo.</param>
        /// <param name="leoWidth">Width of the leo.</param>
        /// <param name="caseLength">Length of the case.</param>
        /// <param name="caseWidth">Width of the case.</param>
        /// <param name="caseHeight">Height of the case.</param>
        /// <param name="c0">The c0.</param>
        /// <param name="c90">The c90.</param>
        /// <param name="c180">The c180.</param>
        /// <param name="c270">The c270.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="artName">Name of the art.</param>
        /// <param name="artNo">The art no.</param>
        /// <param name="targetFileName">Name of the target file.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="lamps">The lamps.</param>
        /// <param name="hasModel">if set to <c>true</c> [has model].</param>
        /// <param name="isRound">if set to <c>true</c> [is round].</param>
        /// <param name="wallmount">if set to <c>true</c> [wallmount].</param>
        /// <param name="rotateIES">if set to <c>true</c> [rotate ies]</param>
        /// <param name="useModelLeoSize"> Determines to use the LEO size of the model. </param>
        /// <param name="leoIsRound"> If <c>1</c>, the LEO is round; Otherwise <c>0</c>. </param>
        /// <param name="shape"> The shape id of the model. </param>
        /// <param name="rotation"> Rotation of the model. </param>
        /// <param name="sourceIsAbsolute">true if the source photometry is absolute</param>
        /// <param name="leoIndex"> The index of the leos</param>
        /// <param name="useLeoShapeAsCaseShape">True, if leo shape should be set to LDT-model shape.</param>
        /// <param name="writeModifiedByDial">
        /// Describes if a line will be written to the file saying that it has been modified by the photometry export module.
        /// </param>
        /// <returns></returns>
        public static bool WritePhotometryToLDT(File f, double leoLength, double leoWidth, double caseLength,
            double caseWidth, double caseHeight, double c0, double c90, double c180, double c270, string manufName, string artName, string artNo, string targetFileName, string targetDir, List<LampData> lamps, bool hasModel, double isRound, bool wallmount, bool rotateIES, bool useModelLeoSize, double leoIsRound ,double shape, int rotation, bool sourceIsAbsolute, int leoIndex, bool useLeoShapeAsCaseShape, bool writeModifiedByDial = true)
        {
            // Only LDT content is written. Callers convert first, and other formats return false
            // without a file.
            if (TestPhotometry(f) != PhotometryType.LDT)
            {
                return false;
            }
            // Absolute when the file itself says so, when the first lamp is flagged absolute, or
            // when the caller detected an absolute IES source.
            var isPhotometryAbsolute = new AbsolutePhotometryTools().IsLDCFileAbsolute(f.BinaryContent);
            if (lamps != null && lamps.Any())
            {
                if (lamps[0]?.Lamp?.LampData != null)
                {
                    // Checked on the first lamp only, so flags on later lamps do not matter.
                    isPhotometryAbsolute |= lamps[0].Lamp.LampData.IsAbsolutePhotometry | sourceIsAbsolute;
                }
            }

            // Lines are normalized to LF before splitting so that the FixedLdtLines indices match
            // any source line ending.
            var byteLines = Encoding.ASCII.GetString(f.BinaryContent).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n');
            var ldcLines = new List<string>(byteLines);
            if (!targetFileName.EndsWith(".ldt", StringComparison.CurrentCultureIgnoreCase))
            {
                targetFileName += ".ldt";
            }
            var CPlanes = 0;
            double testDouble;
            // Parses the C-plane count leniently through ParseToDouble, for example "24.0" gives
            // 24. The count sizes the array of C angles.
            PhotometricConverter.ParseToDouble(ldcLines[(int)FixedLdtLines.NumberCPlanes], out testDouble);
            CPlanes = Convert.ToInt32(testDouble);
            // Stays all zeros unless the lamp block below reads the angles. CalculateDeltaC then
            // works on zeros.
            var CPlaneValues = new double[CPlanes];

            // A null manufacturer becomes an empty line here. GetTargetPath further down still
            // needs a non-null name.
            ldcLines[(int)FixedLdtLines.ManufName] = manufName ?? string.Empty;
            // Line feeds are removed from the article name, so a multi-line name cannot add extra
            // lines and shift the fixed line indices.
            artName = artName.Replace("\n","");
            ldcLines[(int)FixedLdtLines.ArtName] = artName;
            ldcLines[(int)FixedLdtLines.ArtNo] = artNo;
            // The note is appended to the existing date/originator line instead of replacing it.
            if (writeModifiedByDial)
                ldcLines[(int)FixedLdtLines.DateOriginator] +=
                    $" - This file has been modified by LUXWORKS (www.luxworks.example) photometry export module version {GetFileVersion(Assembly.GetExecutingAssembly().Location)} on {DateTime.Now.ToString("dd:MM:yyyy")}";
            // The path may be renamed for certain manufacturers. The FileName line below takes the
            // file name part of the final path, so the header matches the file actually written.
            var filePath = GetTargetPath(targetDir, targetFileName, manufName,lamps,artNo);
            ldcLines[(int)FixedLdtLines.FileName] = System.IO.Path.GetFileName(filePath);
            // Without a model, the given case and LEO sizes are written directly.
            if (!hasModel)
            {
                ldcLines[(int)FixedLdtLines.CaseLength] = (caseLength * 1000).ToString("0");
                ldcLines[(int)FixedLdtLines.CaseWidth] = (caseWidth * 1000).ToString("0");
                // A round case without height gets its length as the height, for example length
                // 0.3 with height 0 gives "300".
                ldcLines[(int)FixedLdtLines.CaseHeight] = (isRound == 1) && caseHeight == 0 ? (caseLength * 1000).ToString("0") : (caseHeight * 1000).ToString("0");
                // A round LEO is written as a diameter in LeoLength with LeoWidth "0".
                if (leoIsRound == 1)
                {
                    ldcLines[(int)FixedLdtLines.LeoLength] = (leoLength * 1000).ToString("0");
                    ldcLines[(int)FixedLdtLines.LeoWidth] = "0";
                }
                else
                {
                    ldcLines[(int)FixedLdtLines.LeoLength] = (leoLength * 1000).ToString("0");
                    ldcLines[(int)FixedLdtLines.LeoWidth] = (leoWidth * 1000).ToString("0");
                }
            }
            else if (!useModelLeoSize && leoLength != 0 && leoWidth != 0)
            {
                // Model present, but the given LEO sizes are kept: only the case sizes come from
                // the model.
                double tempCaseLength = 0.0;
                double tempCaseWidth = 0.0;
                double tempCaseHeight = 0.0;
                double tempLeoLength = 0.0;
                double tempLeoWidth = 0.0;

                // When reading the model fails, the case lines keep the values from the source
                // file.
                if (GetCaseAndLeoFromModel(ref tempCaseLength, ref tempCaseWidth, ref tempCaseHeight, ref tempLeoLength,
                        ref tempLeoWidth, wallmount, rotateIES, leoIndex))
                {
                    // With the option set and a round LEO, the case is written as round instead of
                    // using the model's box sizes.
                    if (useLeoShapeAsCaseShape && leoIsRound == 1)
                    {
                        SetLdtCaseDimensionToCone(tempCaseLength, tempCaseWidth, tempCaseHeight, ldcLines, 1000);
                    }
                    else
                    {
                        ldcLines[(int)FixedLdtLines.CaseLength] = (tempCaseLength * 1000).ToString("0");
                        ldcLines[(int)FixedLdtLines.CaseWidth] = (tempCaseWidth * 1000).ToString("0");
                        ldcLines[(int)FixedLdtLines.CaseHeight] = (tempCaseHeight * 1000).ToString("0");
                    }
                }

                // The given LEO sizes are written in this branch whether or not the model could be
                // read.
                if (leoIsRound == 1)
                {
                    ldcLines[(int)FixedLdtLines.LeoLength] = (leoLength * 1000).ToString("0");
                    ldcLines[(int)FixedLdtLines.LeoWidth] = "0";
                }
                else
                {
                    ldcLines[(int)FixedLdtLines.LeoLength] = (leoLength * 1000).ToString("0");
                    ldcLines[(int)FixedLdtLines.LeoWidth] = (leoWidth * 1000).ToString("0");
                }
            }
            else
            {
                // Model present and model LEO sizes wanted, or one given LEO size is zero: case
                // and LEO come from the model.
                double modelcaseLength = 0.0;
                double modelcaseWidth = 0.0;
                double modelcaseHeight = 0.0;
                double modelleoLength = 0.0;
                double modelleoWidth = 0.0;

                // Nothing here is changed when the model cannot be read.
                if (GetCaseAndLeoFromModel(ref modelcaseLength, ref modelcaseWidth, ref modelcaseHeight, ref modelleoLength, ref modelleoWidth, wallmount, rotateIES, leoIndex))
                {
                    if (useLeoShapeAsCaseShape && leoIsRound == 1)
                    {
                        SetLdtCaseDimensionToCone(modelcaseLength, modelcaseWidth, modelcaseHeight, ldcLines, 1000);
                    }
                    else
                    {
                        ldcLines[(int)FixedLdtLines.CaseLength] = (modelcaseLength*1000).ToString("0");
                        ldcLines[(int)FixedLdtLines.CaseWidth] = (modelcaseWidth*1000).ToString("0");
                        ldcLines[(int)FixedLdtLines.CaseHeight] = (modelcaseHeight*1000).ToString("0");
                    }
                    // Zero model LEO sizes fall back to the given LEO sizes, still honouring the
                    // round flag.
                    if (modelleoWidth == 0 || modelleoLength == 0)
                    {
                        if (leoIsRound == 1)
                        {
                            ldcLines[(int) FixedLdtLines.LeoLength] = (leoLength*1000).ToString("0");
                            ldcLines[(int) FixedLdtLines.LeoWidth] = "0";
                        }
                        else
                        {
                            ldcLines[(int) FixedLdtLines.LeoLength] = (leoLength*1000).ToString("0");
                            ldcLines[(int) FixedLdtLines.LeoWidth] = (leoWidth*1000).ToString("0");
                        }
                    }
                    else
                    {
                        // Both model LEO sizes are nonzero, so they are used. A round LEO keeps
                        // only the length as its diameter.
                        if (leoIsRound == 1)
                        {
                            ldcLines[(int) FixedLdtLines.LeoLength] = (modelleoLength*1000).ToString("0");
                            ldcLines[(int) FixedLdtLines.LeoWidth] = "0";
                        }
                        else
                        {
                            ldcLines[(int) FixedLdtLines.LeoLength] = (modelleoLength*1000).ToString("0");
                            ldcLines[(int) FixedLdtLines.LeoWidth] = (modelleoWidth*1000).ToString("0");
                        }
                    }
                }
            }
            // C heights are always overwritten with the given values, in millimetres.
            ldcLines[(int)FixedLdtLines.C0] = (c0 * 1000).ToString("0");
            ldcLines[(int)FixedLdtLines.C90] = (c90 * 1000).ToString("0");
            ldcLines[(int)FixedLdtLines.C180] = (c180 * 1000).ToString("0");
            ldcLines[(int)FixedLdtLines.C270] = (c270 * 1000).ToString("0");
            // With a null lamp list, the original lamp sets, C-plane spacing input and count stay
            // untouched.
            if (lamps != null)
            {
                // Accepts decimal counts with comma or point, for example "1,0" becomes 1.0 and is
                // truncated to 1.
                int numberLamps = Convert.ToInt32(Math.Truncate(Convert.ToDouble(ldcLines[(int) FixedLdtLines.NumberLamps].Replace(",", ".").Trim(), CultureInfo.InvariantCulture)));
                // Backs up the original sets so they can be restored when no lamp could be
                // written.
                var lampsBackup = ldcLines.GetRange(26, numberLamps * 6);
                ldcLines.RemoveRange(26, numberLamps * 6);
                // With the lamp sets removed, index 26 starts the ten direct-ratio lines of the
                // format, so the C angles start at index 36.
                for (var i = 0; i < CPlanes; i++)
                {
                    PhotometricConverter.ParseToDouble(ldcLines[i + 26 + 10], out CPlaneValues[i]);
                }

                // Sets are placed at 26 + 6 × index, so they keep the order of the lamp list,
                // unlike GetPhotometryFromLDT.
                var actualIndex = 0;
                foreach (var lampData in lamps)
                {
                    if (lampData.Lamp != null && lampData.Equip != null)
                    {
                        // Absolute photometry writes "-1" as the lamp count of every inserted set.
                        ldcLines.Insert(26 + (actualIndex * 6), isPhotometryAbsolute ? "-1" : lampData.Equip.NoLamps.ToString("0"));
                        ldcLines.Insert(27 + (actualIndex * 6), lampData.Lamp.GetName(0));
                        // Set flux is correction factor × lamp count × lamp flux, for example 1.0
                        // × 4 × 750 gives "3000".
                        ldcLines.Insert(28 + (actualIndex * 6), (lampData.Lamp.LampData.CorrectionFactor * lampData.Equip.NoLamps* lampData.Lamp.LampData.Flux).ToString("0"));
                        ldcLines.Insert(29 + (actualIndex * 6), lampData.Lamp.GetLampColor(0));
                        ldcLines.Insert(30 + (actualIndex * 6), lampData.Lamp.LampData.ColorIndex.ToString("0"));
                        // Wattage keeps up to three decimals with a point, for example 24.5 gives
                        // "24.5".
                        ldcLines.Insert(31 + (actualIndex * 6), lampData.Equip.TotalLoad.ToString("#0.###", CultureInfo.InvariantCulture));
                        actualIndex += 1;
                    }
                    else if (lampData.Module != null && lampData.Equip != null)
                    {
                        // Module sets sum flux and load over all channels, for example channels of
                        // 1500 lm and 500 lm give "2000".
                        var lampFlux = lampData.Module.Channels.Sum((channel => channel.Lamp.LampData.Flux));
                        var totalLoad = lampData.Module.Channels.Sum((channel => channel.Equipment.TotalLoad));
                        ldcLines.Insert(26 + (actualIndex * 6), isPhotometryAbsolute ? "-1" : lampData.Equip.NoLamps.ToString("0"));
                        ldcLines.Insert(27 + (actualIndex * 6), lampData.Module.GetName(0));
                        // Colour and colour-rendering lines stay empty for modules, which have no
                        // single lamp colour.
                        ldcLines.Insert(28 + (actualIndex * 6), lampFlux.ToString("0"));
                        ldcLines.Insert(29 + (actualIndex * 6),string.Empty);
                        ldcLines.Insert(30 + (actualIndex * 6), string.Empty);
                        ldcLines.Insert(31 + (actualIndex * 6), totalLoad.ToString("#0.###", CultureInfo.InvariantCulture));
                        actualIndex += 1;
                    }
                }

                // The count line holds the number of sets actually inserted.
                if (actualIndex != 0)
                {
                    ldcLines[(int) FixedLdtLines.NumberLamps] = actualIndex.ToString("0");
                }
                else
                {
                    // No usable lamp: the original sets and count are restored.
                    ldcLines[(int) FixedLdtLines.NumberLamps] = numberLamps.ToString("0");
                    ldcLines.InsertRange(26, lampsBackup);
                }

                // Absolute files always declare one lamp set, even when more sets were inserted
                // above.
                if (isPhotometryAbsolute)
                    ldcLines[(int) FixedLdtLines.NumberLamps] = "1"; 

            }

            // The C-plane spacing is computed from the read angles. For example, angles 0, 15, 30
            // give 15.
            var dc = CalculateDeltaC(CPlaneValues);
            double oldDc;
            PhotometricConverter.ParseToDouble(ldcLines[(int)FixedLdtLines.DistanceCPlanes], out oldDc);
            // Replaced only when the spacing differs, is known (not -1), and the stored spacing is
            // nonzero. For example, a stored 0 is left alone.
            if (oldDc != dc && dc != -1 && oldDc != 0)
            {
                // Written with a decimal point and up to three decimals, for example "7.5".
                ldcLines[(int)FixedLdtLines.DistanceCPlanes] = dc.ToString("#0.###", CultureInfo.InvariantCulture);
            }


            // Same path computation as for the FileName header line.
            var filepath = GetTargetPath(targetDir, targetFileName, manufName, lamps, artNo);
            // Non-ASCII characters are removed before parsing and writing, so ASCII encoding below
            // cannot turn them into question marks.
            ldcLines = ldcLines.Select(StripNonAsciiCharacters).ToList();
            // LDTFile.Read needs bytes, so each line is ended with CR and the lines are
            // concatenated.
            var ldtFile = LDTFile.Read(ldcLines.SelectMany(s => Encoding.ASCII.GetBytes(s + '\r')).ToArray());
            // The efficiency is rounded to two decimals with invariant culture, for example 0.8765
            // becomes "0.88". It is written into the Effectivity slot (index 22).
            ldcLines[22] = Math.Round(ldtFile.Eta, 2).ToString(CultureInfo.InvariantCulture); // Eta = total efficiency
            // A non-zero rotation writes through LDTFile so that the intensity table is rotated.
            // Without rotation the lines are written as they are.
            if (rotation != 0)
            {
                // Re-read after the efficiency line was changed, so the rotated file carries the
                // new efficiency.
                var tempLdtFile = LDTFile.Read(ldcLines.SelectMany(s => Encoding.ASCII.GetBytes(s + '\r')).ToArray());
                // Rotates to the left. A rotation other than 90, 180 or 270 maps to Degree.Zero.
                tempLdtFile.Rotate(new Rotation()
                {
                    Direction = Direction.Left,
                    Degree = GetDegreeForRotationAngle(rotation)
                });
                tempLdtFile.ScaleIValues((float)(1d / tempLdtFile.OBFactor)); // We rotated already taking into account the efficiency, but the LDT flux is still the same as the original one since the OB Factor is not 1. We are going to scale down the intensities so that we take into account the real flux emitted because the LDT flux is not the same as the one from the whole luminaire now.
                // Written in EulumdatFormat.Version1 straight to the target path.
                LDTFile.Write(tempLdtFile, filepath, EulumdatFormat.Version1);

                // For absolute photometry the number of lamps of the first lamp set has to be -1 in the written file.
                if (isPhotometryAbsolute)
                {
                    // The written file is read back and its index 26 line set to "-1", because
                    // LDTFile.Write rewrote the lamp lines.
                    var lines = System.IO.File.ReadLines(filepath).ToList();
                    lines[26] = "-1";
                    System.IO.File.WriteAllLines(filepath, lines);
                }
            }
            else
            {
                // Writes the lines with the platform line ending. The encoding is the
                // WriteAllLines default, but non-ASCII has already been stripped.
                System.IO.File.WriteAllLines(filepath, ldcLines);
            }

            // Success only means the file exists, so an older file at the same path would also
            // count.
            return System.IO.File.Exists(filepath);
        }

        private static void SetLdtCaseDimensionToCone(double caseLength, double caseWidth, double caseHeight, List<string> ldcLines, double milimetersInMeter)
        {
            // The smaller of length and width becomes the diameter, and width is set to "0". For
            // example, 0.4 × 0.3 with factor 1000 gives "300" and "0".
            ldcLines[(int)FixedLdtLines.CaseLength] = (Math.Min(caseLength, caseWidth) * milimetersInMeter).ToString("0");
            ldcLines[(int)FixedLdtLines.CaseWidth] = "0";
            ldcLines[(int)FixedLdtLines.CaseHeight] = (caseHeight * milimetersInMeter).ToString("0");
        }

        private static bool CanUseRotation(string manufacturerName)
        {
            var list = new List<string>()
            {
                "melviza",
                "braroro"
            };
            return manufacturerName != null && list.Contains(manufacturerName.ToLower(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Maps only 90, 180 and 270. Any other angle, such as 45 or -90, gives Degree.Zero.
        /// </summary>
        private static Degree GetDegreeForRotationAngle(int angle)
        {
            switch (angle)
            {
                case 90:
                    return Degree.Quarter;

                case 180:
                    return Degree.Half;

                case 270:
                    return Degree.ThreeQuarters;

                default:
                    return Degree.Zero;
            }
        }

        /// <summary>
        /// Gets the target path.
        /// </summary>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="targetFileName">Name of the target file.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="lamps">The lamps.</param>
        /// <param name="artNo">The art no.</param>
        /// <returns></returns>
        private static string GetTargetPath(string targetDir, string targetFileName, string manufName, List<LampData> lamps, string artNo)
        {
            // Start with the plain combined and length-limited path.
            var targetPath = GetFilePath(targetDir, targetFileName);

            // manufName must not be null here, because ToLower is called on it directly.
            if (manufName.ToLower().Equals("evrivio"))
            {
                var manufDependentTools = new ManufDependentTools();
                targetPath = manufDependentTools.GenerateEvrivioFileNameInPath(targetPath, lamps, artNo);
            }
            else if (manufName.ToLower().Equals("dormetra") || manufName.ToLower().Equals("drarovio") ||
                     manufName.ToLower().Equals("drarovio_urpbanlighting")||manufName.ToLower().Equals("prisma")||manufName.ToLower().Equals("prisma_architectural"))
            {
                var manufDependentTools = new ManufDependentTools();
                targetPath = manufDependentTools.GenerateDormetraFileNameInPath(targetPath, artNo, manufName);
            }
            // For a fixed set of manufacturer names, compared case-insensitively,
            // ManufDependentTools rewrites the file name. Every other name keeps the plain path.
            return targetPath;
        }

        private static string GetFilePath(string targetDir, string targetFileName)
        {
            string path;
            // A root directory such as "C:\" keeps its backslash, because trimming it would give
            // "C:" and a drive-relative path.
            if (System.IO.Path.GetPathRoot(targetDir) != targetDir)
            {
                path = System.IO.Path.Combine(targetDir.TrimEnd('\\'), targetFileName);
            }
            else
            {
                path = System.IO.Path.Combine(targetDir, targetFileName);
            }

            // Paths longer than 248 characters are shortened by cutting the file name and keeping
            // its last four characters.
            if (path.Length > 248)
            {
                // Keeps the first 244 - targetDir.Length characters plus the four-character
                // extension. For example, a 100-character directory and a 200-character name give
                // 144 + ".ldt". The directory must be shorter than 244 characters, or Substring
                // throws.
                targetFileName = targetFileName.Substring(0, 244 - targetDir.Length) + targetFileName.Substring(targetFileName.Length - 4, 4);
                if (System.IO.Path.GetPathRoot(targetDir) != targetDir)
                {
                    path = System.IO.Path.Combine(targetDir.TrimEnd('\\'), targetFileName);
                }
                else
                {
                    path = System.IO.Path.Combine(targetDir, targetFileName);
                }
            }

            return path;
        }

        /// <summary>
        /// Writes the photometric file to IES.
        /// </summary>
        /// <param name="ldc">The LDC.</param>
        /// <param name="leoLength">Length of the leo.</param>
        /// <param name="leowidth">The leowidth.</param>
        /// <param name="cHeight">The c height.</param>
        /// <param name="isRound">The is round.</param>
        /// <param name="manufName">Name of the manuf.</param>
        /// <param name="artName">Name of the art.</param>
        /// <param name="artNo">The art no.</param>
        /// <param name="targetFileName">Name of the target file.</param>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="lamps">The lamps.</param>
        /// <param name="hasModel">if set to <c>true</c> [has model].</param>
        /// <param name="description">The description.</param>
        /// <param name="rotateIES">if set to <c>true</c> [rotate IES kleo and kleu]</param>
        /// <param name="wallmount">if set to <c>true</c> [wallmount].</param>
        /// <param name="useModelLeoSize"> Determines to use the LEO size of the model. </param>
        /// <param name="noLamps">Number of lamps per luminaire.</param>
        /// <param name="convertedAndValuesAdapted">if set to <c>true</c> the ies which has been converted from ldt was adapted so that the intensities suit to lampflux and laplumen.</param>
        /// <param name="rotation"> The rotation of the LEO (0, 90, 180, 270). </param>
        /// <param name="leoIndex"> The index of the LEO. </param>
        /// <param name="writeModifiedByDial">
        /// Describes if a line will be written to the file saying that it has been modified by the photometry export module.
        /// </param>
        /// <returns></returns>
        private static bool WritePhotometryToIES(File ldc, double leoLength, double leowidth, double cHeight, double isRound, string manufName, string artName, string artNo, string targetFileName, string targetDir, List<LampData> lamps, bool hasModel, string description, bool rotateIES, bool wallmount, bool useModelLeoSize, int noLamps, bool convertedAndValuesAdapted, int rotation, int leoIndex, bool writeModifiedByDial = true)
        {
            // Only IES content is written. Callers convert first.
            if (TestPhotometry(ldc) != PhotometryType.IES)
            {
                return false;
            }

            //IES and the developer of KLEO and KLEU seem to have a different understanding of width and length. I assume that this is just a typo, in some place, which
            //is now spreading everywhere, therefore there will be no switch in the code but here, where we are writing the photometry file and we make the switch.
            var tempH = leoLength;
            leoLength = leowidth;
            leowidth = tempH;

            // Helper for lamp-lumen, multiple-use-line and value-table access on the line list.
            var ies = new PhotometricIESFunctions();
            var exportMessage = string.Empty;
            // The note is written as an [OTHER] keyword line. RotateIESUsingPhotometryTools
            // reinserts the same text after rotating.
            if (writeModifiedByDial)
                exportMessage =
                    $"[OTHER] This file has been modified by LUXWORKS (www.luxworks.example) photometry export module version {GetFileVersion(Assembly.GetExecutingAssembly().Location)} on {DateTime.Now:dd:MM:yyyy}";
            // Normalizes line endings before splitting, as the LDT writer does.
            var ldcLines = new List<string>(Encoding.ASCII.GetString(ldc.BinaryContent).Replace("\r\n", "\n").Replace("\r", "\n").Split('\n'));
            // Tabs become spaces, lines are trimmed, and blank lines are dropped before any index
            // is taken.
            ldcLines = TrimLdcLines(ldcLines);
            // Position of the TILT line in the trimmed list. The header loop below only runs over
            // the lines before it.
            var tiltPos = ldcLines.FindIndex(TiltLineFinder);
            //这些是新添加的行，结构，ies数据文件信息
            var fileStructs = new List<string>()
            {
                "IESNA:LM-63-2002"
            };
            // The note, when wanted, comes right after the format line.
            if(writeModifiedByDial)
                fileStructs.Add(exportMessage);
            // These three keyword lines replace any existing ones, which the loop below removes.
            fileStructs.Add($"[MANUFAC] {manufName}");
            fileStructs.Add($"[LUMCAT] {artNo}");
            fileStructs.Add($"[LUMINAIRE] {artName}");

            // Collects the original [LAMP] and [LAMPCAT] lines. They are put back only if no new
            // lamp lines are built.
            var lampCat = new List<string>();
            var actPos = 0;
            // Counts the lines handled before TILT. Removed keyword lines do not count, so the
            // loop can move on past lines after them.
            var checkedLines = 0;
            var issueDate = false;
            // Works in place on ldcLines. actPos only advances when a line is kept.
            while (checkedLines < tiltPos)
            {
                // The first line, the old format identifier, is always dropped because a new
                // "IESNA:LM-63-2002" line is inserted.
                if (checkedLines == 0)
                {
                    ldcLines.RemoveAt(actPos);
                    checkedLines++;
                }
                else
                {
                    // Matched case-insensitively, so "[manufac]" is removed too.
                    if (ldcLines[actPos].StartsWith("[MANUFAC]", StringComparison.CurrentCultureIgnoreCase) ||
                        ldcLines[actPos].StartsWith("[LUMCAT]", StringComparison.CurrentCultureIgnoreCase) ||
                        ldcLines[actPos].StartsWith("[LUMINAIRE]", StringComparison.CurrentCultureIgnoreCase))
                    {
                        ldcLines.RemoveAt(actPos);
                    }
                    else if (ldcLines[actPos].StartsWith("[LAMP]", StringComparison.CurrentCultureIgnoreCase) ||
                             ldcLines[actPos].StartsWith("[LAMPCAT]", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Moved out of the header and kept for the fallback.
                        lampCat.Add(ldcLines[actPos]);
                        ldcLines.RemoveAt(actPos);
                    }
                    else if (ldcLines[actPos].StartsWith("[ISSUEDATE]", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // An existing issue date is kept, and no new one is added.
                        issueDate = true;
                        actPos++;
                        checkedLines++;
                    }
                    else if (ldcLines[actPos].StartsWith("[DATE]", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // "[DATE] x" becomes "[ISSUEDATE] X". The whole line is uppercased, and
                        // actPos is not advanced, so the next pass sees it as [ISSUEDATE] and
                        // keeps it.
                        ldcLines[actPos] = ldcLines[actPos].ToUpper();
                        ldcLines[actPos] = ldcLines[actPos].Replace("[DATE]", "[ISSUEDATE]");
                        issueDate = true;
                    }
                    else
                    {
                        // Any other line is kept unchanged.
                        actPos++;
                        checkedLines++;
                    }
                }
            }

            //如果没有问题日期，则添加今天的问题日期
            if (!issueDate)
            {
                // The date is written with invariant month abbreviations, as day-month-year.
                fileStructs.Add($"[ISSUEDATE] {DateTime.Today.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture)}");
            }

            // The new header lines go in front of everything that is left.
            ldcLines.InsertRange(0, fileStructs);

            // Case-sensitive, so "24w" does not count as a wattage and " 24W" would be appended.
            var rgxWatt = new Regex(@"\d+W", RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
            var rgxLumen = new Regex(@"\d+lm", RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

            // False until the first lamp is written. Later lamps use the [MORE] form.
            var multipleLamps = false;
            // Despite its name, this holds lumens: the first lamp's correction factor × lamp count
            // × flux, or the summed channel flux of a module.
            var origPower = 0.0;
            var loadPrevEquipment = 0.0;
            var lampsPrevEquipment = 0;
            var newLampAndLumCat = new List<string>();
            if (lamps != null && lamps.Any() && lamps[0].Lamp != null && lamps[0].Equip != null)
            {
                // For example, 2 lamps × 0.95 × 1500 lm give 2850.
                origPower = lamps[0].Equip.NoLamps * lamps[0].Lamp.LampData.CorrectionFactor * lamps[0].Lamp.LampData.Flux;

            }
            // For a module, flux and load are summed over all channels of the first entry, for
            // example 1500 lm + 500 lm give 2000.
            if (lamps?.FirstOrDefault()?.Module != null)
            {
                if (lamps?[0]?.Equip != null)
                {
                    origPower = lamps[0].Module.Channels.Sum((channel => channel.Lamp.LampData.Flux));
                    loadPrevEquipment = lamps[0].Module.Channels.Sum((channel => channel.Equipment.TotalLoad));
                }
            }
            // lamps must not be null here, unlike the checks above.
            foreach (var lampData in lamps)
            {
                // A plain lamp gives a [LAMPCAT] line with its name and a [LAMP] line with power
                // and flux added.
                if (lampData.Lamp != null && lampData.Equip != null)
                {
                    var lampName = lampData.Lamp.GetName(0);
                    // The first lamp uses the plain keywords, and later ones use "[MORE] LAMPCAT:"
                    // and "[MORE] LAMP:" lines.
                    if (multipleLamps)
                    {
                        newLampAndLumCat.Add($"[MORE] LAMPCAT: {lampName}");
                    }
                    else
                    {
                        newLampAndLumCat.Add($"[LAMPCAT] {lampName}");
                    }
                    // Adds the power only when no number followed by W is in the name, for example
                    // "LED" becomes "LED 24W".
                    if (!rgxWatt.IsMatch(lampName))
                    {
                        lampName = string.Format(CultureInfo.InvariantCulture, "{0} {1}W", lampName, lampData.Lamp.LampData.Power.ToString("#0.##", CultureInfo.InvariantCulture));
                    }
                    // Adds the flux the same way, for example "LED 24W" becomes "LED 24W 3000lm".
                    if (!rgxLumen.IsMatch(lampName))
                    {
                        lampName = string.Format(CultureInfo.InvariantCulture, "{0} {1}lm", lampName, lampData.Lamp.LampData.Flux.ToString("#0.##", CultureInfo.InvariantCulture));
                    }

                    if (multipleLamps)
                    {
                        newLampAndLumCat.Add($"[MORE] LAMP: {lampName}");
                    }
                    else
                    {
                        newLampAndLumCat.Add($"[LAMP] {lampName}");
                    }
                    // Load and count always come from the first lamp, whichever lamp is being
                    // written.
                    loadPrevEquipment = lamps[0].Equip.TotalLoad;
                    lampsPrevEquipment = lamps[0].Equip.NoLamps;
                    multipleLamps = true;
                }
                else if (lampData.Module != null && lampData.Equip != null)
                {
                    // A module uses its own name, with the summed load and flux as the W and lm
                    // values.
                    var lampName = lampData.Module.GetName(0);
                    if (multipleLamps)
                    {
                        newLampAndLumCat.Add($"[MORE] LAMPCAT: {lampName}");
                    }
                    else
                    {
                        newLampAndLumCat.Add($"[LAMPCAT] {lampName}");
                    }
                    if (!rgxWatt.IsMatch(lampName))
                    {
                        lampName = string.Format(CultureInfo.InvariantCulture, "{0} {1}W", lampName, loadPrevEquipment.ToString("#0.##", CultureInfo.InvariantCulture));
                    }
                    if (!rgxLumen.IsMatch(lampName))
                    {
                        lampName = string.Format(CultureInfo.InvariantCulture, "{0} {1}lm", lampName, origPower.ToString("#0.##", CultureInfo.InvariantCulture));
                    }

                    if (multipleLamps)
                    {
                        newLampAndLumCat.Add($"[MORE] LAMP: {lampName}");
                    }
                    else
                    {
                        newLampAndLumCat.Add($"[LAMP] {lampName}");
                    }
                    // The count is again taken from the first entry's equipment.
                    lampsPrevEquipment = lamps[0].Equip.NoLamps;
                    multipleLamps = true;
                }
            }
            // The collected original lamp lines are used only when no new ones were built.
            ldcLines.InsertRange(actPos - 1, newLampAndLumCat.Count > 0 ? newLampAndLumCat : lampCat);

            double singleLampPower = 0;
            // A zero lamp count leaves the per-lamp lumen at 0 instead of dividing by zero.
            if (lampsPrevEquipment != 0)
            {
                // Lumens per lamp, for example 2850 / 2 = 1425.
                singleLampPower = origPower / lampsPrevEquipment;
            }

            string exportFormat = string.Empty;
            // Lumen-per-lamp value of the source. A negative value, such as LM-63's -1, marks
            // absolute photometry.
            var lampsPowerInitial = ies.GetLampLumen(ldcLines);

            // Loads the original content to get its total flux for the absolute scaling below.
            var eulumdat = new Eulumdat2Impl();
            LuminaireFileReader.LoadLuminaireStream(ldc.BinaryContent, eulumdat);
            var totalFlux = eulumdat.TotalFlux;

            // Absolute photometry is detected through the first lamp's flag or a negative source
            // lumen value.
            if (lamps != null && lamps.Any() && lamps[0].Lamp?.LampData != null && (lamps[0].Lamp.LampData.IsAbsolutePhotometry || lampsPowerInitial < 0))
            {
                var lampFlux = lamps[0].Lamp.LampData.Flux;
                // Scales absolute intensities to the lamp flux, for example 3000 lm lamp / 2500 lm
                // total gives 1.2. Content that was already converted and adapted is not scaled
                // again.
                var absoluteFluxFactor = convertedAndValuesAdapted ? 1 : lampFlux / totalFlux;
                // Also rescales to the new lumens per lamp and lamp count, and returns the number
                // format it used.
                ldcLines = CalculateNewValues(singleLampPower, ldcLines, noLamps, absoluteFluxFactor, out exportFormat);
            }
            else if (!convertedAndValuesAdapted)
            {
               // A relative IES source that was not converted is rescaled only to the new lamp
               // lumens.
               ldcLines = CalculateNewValues(singleLampPower, ldcLines, noLamps, 1, out exportFormat);
            }

            // Per-lamp lumens with up to three decimals; it goes into the LumenPerLamp token.
            var lampsPower = singleLampPower.ToString("#0.###", CultureInfo.InvariantCulture);
            // Absolute photometry writes "-1" lumens per lamp instead. A negative source value
            // counts only without a module.
            if (lamps != null && lamps.Any() && (lamps[0].Lamp?.LampData != null && lamps[0].Lamp.LampData.IsAbsolutePhotometry) || (lampsPowerInitial < 0 && lamps?.FirstOrDefault()?.Module == null))
            {
                lampsPower = "-1";
            }
            // Converts to LM-63 round or square form before the sizes are written.
            DoIESDimensions(ref leowidth, ref leoLength, ref cHeight, isRound, rotateIES);
            // Searched again, because header and lamp lines were inserted above.
            tiltPos = ldcLines.FindIndex(TiltLineFinder);
            int indexOffset;
            // After TILT=INCLUDE, the LM-63 format has four tilt-data lines, so the multiple-use
            // line starts five lines later. Otherwise it starts right after TILT.
            if (string.Compare("TILT=INCLUDE", ldcLines[tiltPos], true) == 0)
            {
                indexOffset = tiltPos + 5;
            }
            else
            {
                indexOffset = tiltPos + 1;
            }
            // Tabs are turned into spaces again, because later splits only break on spaces.
            for (var i = 0; i < ldcLines.Count(); i++)
            {
                ldcLines[i] = ldcLines[i].Replace("\t", " ");
            }

            // Splits the first line after the tilt data into tokens. The complete form has 13
            // tokens.
            var multipleUseLine = ldcLines[indexOffset].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (multipleUseLine == null || multipleUseLine.Length < 13)
            {
                // Fewer than 13 tokens: the helper locates the multiple-use values instead.
                ies.GetMultipleUseLine(ldcLines, out multipleUseLine);
            }
            // More than one token means values on shared lines. A single token means the old
            // layout with one value per line.
            var multipleUseLineEnabled = multipleUseLine.Length > 1;

            // if multiple use line is true, we have found a multiple use line, if it is false we found
            // an old style ies
            if (multipleUseLineEnabled)
            {
                // The usual LM-63 layout splits the 13 values into 10 and 3. The two lines are
                // joined when their counts add up to 13.
                if (multipleUseLine.Length < 13)
                {
                    var extendLine = ldcLines[indexOffset + 1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    if (multipleUseLine.Length + extendLine.Length == 13)
                    {
                        var combinedLine = new string[13];
                        var tempCount = 0;
                        foreach (var s in multipleUseLine)
                        {
                            combinedLine[tempCount] = s;
                            tempCount++;
                        }
                        foreach (var extendStr in extendLine)
                        {
                            combinedLine[tempCount] = extendStr;
                            tempCount++;
                        }
                        multipleUseLine = combinedLine;
                        // The second line is removed, because the combined values are written back
                        // as two new lines below.
                        ldcLines.RemoveAt(indexOffset + 1);
                    }
                }

                // The lamp count, lumen and wattage tokens are only replaced when new lamp lines
                // were built.
                if (newLampAndLumCat.Count > 0)
                {
                    multipleUseLine[(int)MultipleUseLinePos.NrLamps] =
                        lampsPrevEquipment.ToString("0", CultureInfo.InvariantCulture);
                    multipleUseLine[(int)MultipleUseLinePos.LumenPerLamp] = lampsPower;
                    multipleUseLine[(int)MultipleUseLinePos.Wattage] = loadPrevEquipment.ToString("#0.###", CultureInfo.InvariantCulture);
                }

                // Without a model, the sizes are written in metres (units type 2).
                if (!hasModel)
                {
                    multipleUseLine[(int)MultipleUseLinePos.UnitsType] = "2";
                    multipleUseLine[(int)MultipleUseLinePos.Width] = leowidth.ToString("#0.###", CultureInfo.InvariantCulture);
                    multipleUseLine[(int)MultipleUseLinePos.Length] = leoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                    multipleUseLine[(int)MultipleUseLinePos.Height] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                }
                else if (!useModelLeoSize && leowidth != 0 && leoLength != 0)
                {
                    // The given sizes are used when model sizes are not wanted and both are
                    // nonzero.
                    multipleUseLine[(int)MultipleUseLinePos.UnitsType] = "2";
                    multipleUseLine[(int)MultipleUseLinePos.Width] = leowidth.ToString("#0.###", CultureInfo.InvariantCulture);
                    multipleUseLine[(int)MultipleUseLinePos.Length] = leoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                    multipleUseLine[(int)MultipleUseLinePos.Height] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                }
                else
                {
                    // Otherwise the model is asked. When that fails, the size tokens keep their
                    // source values.
                    var caseLength = 0.0;
                    var caseWidth = 0.0;
                    var caseHeight = 0.0;
                    var leoLengthModel = 0.0;
                    var leoWidthModel = 0.0;
                    if (GetCaseAndLeoFromModel(ref caseLength, ref caseWidth, ref caseHeight, ref leoLengthModel,
                        ref leoWidthModel, wallmount, rotateIES, leoIndex))
                    {
                        // Model sizes get the same round/square conversion as the given sizes.
                        DoIESDimensions(ref leoWidthModel, ref leoLengthModel, ref caseHeight, isRound, rotateIES);
                        var tempHeight = leoLengthModel;
                        var tempWidth = leoWidthModel;
                        multipleUseLine[(int)MultipleUseLinePos.UnitsType] = "2";
                        // A zero model size falls back to the given sizes.
                        if (leoWidthModel == 0 || leoLengthModel == 0)
                        {
                            multipleUseLine[(int)MultipleUseLinePos.Width] = leowidth.ToString("#0.###", CultureInfo.InvariantCulture);
                            multipleUseLine[(int)MultipleUseLinePos.Length] = leoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                            multipleUseLine[(int)MultipleUseLinePos.Height] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // The model length goes into Width and the model width into Length.
                            // This matches the width/length exchange done at the start of the
                            // method.
                            multipleUseLine[(int)MultipleUseLinePos.Width] = tempHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                            multipleUseLine[(int)MultipleUseLinePos.Length] = tempWidth.ToString("#0.###", CultureInfo.InvariantCulture);
                            multipleUseLine[(int)MultipleUseLinePos.Height] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                        }
                    }
                }
                // Removes the old multiple-use lines before the rebuilt ones are put back.
                ies.RemoveMultipleUseLine(ref ldcLines);
                // The tokens are split back into the LM-63 layout: 10 values on one line and 3 on
                // the next.
                var tmpLineOne = new string[10];
                var tmpLineTwo = new string[3];
                var index = 0;
                // A token array with fewer than 13 entries leaves the missing positions null.
                // string.Join writes them as empty.
                for (var i = 0; i < multipleUseLine.Length; i++)
                {
                    if (i < 10)
                    {
                        tmpLineOne[i] = multipleUseLine[i];
                    }
                    else if (i >= 10 && i < 13)
                    {
                        tmpLineTwo[index++] = multipleUseLine[i];
                    }
                }
                // Overwrites the line at indexOffset and inserts the three-value line after it.
                ldcLines[indexOffset] = string.Join(" ", tmpLineOne);
                ldcLines.Insert(indexOffset + 1, string.Join(" ", tmpLineTwo));
            }
            else
            {
                // Old layout: one value per line, so token k is on line indexOffset + k after this
                // shift back by one.
                indexOffset = indexOffset - 1;
                if (newLampAndLumCat.Count > 0)
                {
                    ldcLines[indexOffset + (int)MultipleUseLinePos.NrLamps + 1] = lampsPrevEquipment.ToString("0", CultureInfo.InvariantCulture);
                    ldcLines[indexOffset + (int)MultipleUseLinePos.LumenPerLamp + 1] = lampsPower;
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Wattage + 1] = loadPrevEquipment.ToString("#0.###", CultureInfo.InvariantCulture);
                }

                if (!hasModel)
                {
                    // Same size rules as in the multiple-use branch, applied to the single-value
                    // lines.
                    ldcLines[indexOffset + (int)MultipleUseLinePos.UnitsType + 1] = "2";
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Width + 1] = leowidth.ToString("#0.###", CultureInfo.InvariantCulture);
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Length + 1] = leoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Height + 1] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                }
                else if (!useModelLeoSize && leowidth != 0 && leoLength != 0)
                {
                    ldcLines[indexOffset + (int)MultipleUseLinePos.UnitsType + 1] = "2";
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Width + 1] = leowidth.ToString("#0.###", CultureInfo.InvariantCulture);
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Length + 1] = leoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                    ldcLines[indexOffset + (int)MultipleUseLinePos.Height + 1] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                }
                else
                {
                    // The model sizes are used only when both LEO sizes are nonzero. A failed read
                    // leaves the lines unchanged.
                    double caseLength = 0.0, caseWidth = 0.0, caseHeight = 0.0, tempLeoLength = 0.0, tempLeoWidth = 0.0;

                    if (GetCaseAndLeoFromModel(ref caseLength, ref caseWidth, ref caseHeight, ref tempLeoLength,
                        ref tempLeoWidth, wallmount, rotateIES, leoIndex))
                    {
                        // The same round/square conversion as for the given sizes.
                        DoIESDimensions(ref tempLeoWidth, ref tempLeoLength, ref caseHeight, isRound, rotateIES);

                        ldcLines[indexOffset + (int)MultipleUseLinePos.UnitsType + 1] = "2";
                        // A zero model size falls back to the given sizes. Unlike the multiple-use
                        // branch, the model sizes are written without swapping.
                        if (tempLeoLength == 0 || tempLeoWidth == 0)
                        {
                            ldcLines[indexOffset + (int)MultipleUseLinePos.Width + 1] = leowidth.ToString("#0.###", CultureInfo.InvariantCulture);
                            ldcLines[indexOffset + (int)MultipleUseLinePos.Length + 1] = leoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                            ldcLines[indexOffset + (int)MultipleUseLinePos.Height + 1] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            ldcLines[indexOffset + (int)MultipleUseLinePos.Width + 1] = tempLeoWidth.ToString("#0.###", CultureInfo.InvariantCulture);
                            ldcLines[indexOffset + (int)MultipleUseLinePos.Length + 1] = tempLeoLength.ToString("#0.###", CultureInfo.InvariantCulture);
                            ldcLines[indexOffset + (int)MultipleUseLinePos.Height + 1] = cHeight.ToString("#0.###", CultureInfo.InvariantCulture);
                        }
                    }
                }
            }

            // Non-zero rotations rotate the intensity table through LDT. The size tokens are
            // swapped inside the helper.
            if (rotation != 0)
            {
                // Passes the number format from CalculateNewValues so the rotated values keep the
                // same precision.
                ldcLines = RotateIESUsingPhotometryTools(ldcLines, exportFormat, rotation, exportMessage,lamps,multipleUseLineEnabled, lampsPowerInitial, ies, multipleUseLine);
            }
            // The .ies extension is added case-insensitively, as the LDT writer does for .ldt.
            if (!targetFileName.EndsWith(".ies", StringComparison.CurrentCultureIgnoreCase))
            {
                targetFileName += ".ies";
            }
            // Manufacturer-specific renaming applies, as in the LDT writer.
            var filePath = GetTargetPath(targetDir, targetFileName, manufName, lamps, artNo);
            // Non-ASCII characters are removed from every line before writing.
            System.IO.File.WriteAllLines(filePath, ldcLines.Select(StripNonAsciiCharacters));

            // Success only means the file exists at the path.
            return System.IO.File.Exists(filePath);
        }

        /// <summary>
        /// 使用PhotometryPRO方法旋转IES数据
        /// </summary>
        /// <param name="ldcLines"></param>
        /// <param name="exportFormat"></param>
        /// <param name="rotation"></param>
        /// <param name="dialConversionText"></param>
        /// <param name="lamps"></param>
        /// <param name="multipleUseLines"></param>
        /// <param name="originalLumenPerLamp"></param>
        /// <param name="photometricIesFunctions"></param>
        /// <param name="multipleUseLine"></param>
        /// <returns></returns>
        private static List<string> RotateIESUsingPhotometryTools(List<string> ldcLines, string exportFormat, int rotation, string dialConversionText, List<LampData> lamps, bool multipleUseLines, double originalLumenPerLamp, PhotometricIESFunctions photometricIesFunctions, string[] multipleUseLine)
        {
            // Uses the format from CalculateNewValues, or three decimals when it set none.
            if (!string.IsNullOrEmpty(exportFormat))
            {
                ldcLines = RotateIES(ldcLines, rotation, exportFormat).ToList();
            }
            else
            {
                ldcLines = RotateIES(ldcLines, rotation, "#0.000").ToList();
            }
            // The conversion loses header text, so the note is inserted at index 1. When no note
            // was wanted, an empty line is inserted instead.
            ldcLines.Insert(1, dialConversionText);
            // The TILT position is searched again in the converted lines.
            var tiltPos = ldcLines.FindIndex(TiltLineFinder);
            int indexOffset;
            // Same offset rule as in WritePhotometryToIES: five lines after TILT=INCLUDE,
            // otherwise one.
            if (string.Compare("TILT=INCLUDE", ldcLines[tiltPos], true) == 0)
            {
                indexOffset = tiltPos + 5;
            }
            else
            {
                indexOffset = tiltPos + 1;
            }

            //修改引入了绝对光源的多灯IES
            if ((lamps != null && lamps.Any() && (lamps[0].Lamp?.LampData != null && lamps[0].Lamp.LampData.IsAbsolutePhotometry))
                || (originalLumenPerLamp < 0 & multipleUseLines))
            {
                //更改光源数量为-1，表示使用绝对光度学算法
                var newMultipleUseLine = ldcLines[indexOffset].Split(' ');
                // Token index 1, the lumen-per-lamp slot, is set to -1 so that the rotated file
                // stays absolute.
                newMultipleUseLine[(int)FixedIESLinesAfterTILT.NrLamps] = "-1";
                //remove old multipleuse line
                photometricIesFunctions.RemoveMultipleUseLine(ref ldcLines);
                //add new multipleuseline (older formats has no multipleuseline)
                ldcLines.Insert(indexOffset, string.Join(" ", newMultipleUseLine));
            }

            //交换Y和X尺寸
            var afterRotateMut = ldcLines[indexOffset].Split(' ');
            // Width and length tokens are swapped for every nonzero rotation, 180 included.
            var tempHelpLength = afterRotateMut[(int)MultipleUseLinePos.Width];
            afterRotateMut[(int)MultipleUseLinePos.Width] = afterRotateMut[(int)MultipleUseLinePos.Length];
            afterRotateMut[(int)MultipleUseLinePos.Length] = tempHelpLength;

            //remove old multipleuse line
            photometricIesFunctions.RemoveMultipleUseLine(ref ldcLines);

            //add new multipleuseline (older formats has no multipleuseline)
            ldcLines.Insert(indexOffset, string.Join(" ", afterRotateMut));

            // The second line of the rebuilt block gets back the wattage token from the
            // pre-rotation line.
            var newNextMult = ldcLines[indexOffset + 1].Split(' ');
            // Token 2 of that line is the input wattage, for example "24.5". It comes from the
            // token array built before rotation.
            newNextMult[2] = multipleUseLine[(int)MultipleUseLinePos.Wattage];
            ldcLines[indexOffset + 1] = string.Join(" ", newNextMult);

            // The result is a new list. The list passed in is not changed.
            return ldcLines;
        }


        /// <summary>
        /// Scales the intensity values of the IES lines.
        /// </summary>
        /// <param name="lumenPerLamp"></param>
        /// <param name="ldcLines"></param>
        /// <param name="noLamps"></param>
        /// <param name="absoluteFluxFactor"></param>
        /// <param name="exportFormat"></param>
        /// <returns></returns>
        private static List<string> CalculateNewValues(
            double lumenPerLamp,
            List<string> ldcLines,
            int noLamps, double absoluteFluxFactor, out string exportFormat)
        {
            // Set when a value cannot be parsed. The caller then gets the lines back unscaled.
            var valuesAdapted = false;
            // The result is built on a copy, so the original list stays available as the fallback
            // return value.
            var returnLdc = new List<string>(ldcLines);
            var iesFunctions = new PhotometricIESFunctions();

            // The current lumens per lamp and lamp count of the file, used to compute the scaling
            // factor.
            var actualLumenPerLamp = iesFunctions.GetLampLumen(ldcLines);
            var actualLamps = iesFunctions.GetNumberOfLamps(ldcLines);
            double newLumenFactor = 1;
            // A non-positive current lumen value, as in absolute files, leaves the factor at 1, so
            // only absoluteFluxFactor applies.
            if (actualLumenPerLamp > 0)
            {
                // new lumens × new count / (old lumens × old count). For example, 1500 × 2 / (1000
                // × 1) gives 3.
                newLumenFactor = 1 / actualLumenPerLamp / actualLamps * lumenPerLamp * noLamps;
            }
            Dictionary<int, List<string>> values;
            // Value lines keyed from 0 upward. The loops below expect the keys 0 to Count - 1.
            iesFunctions.CreateDictonairyOfValues(ldcLines, out values);
            var iValuesFormat = "#0.00";
            // Without a value table, the lines are returned unchanged with the default format.
            if (values == null)
            {
                exportFormat = iValuesFormat;
                return ldcLines;
            }
            // Everything from the first value line to the end is dropped and rebuilt from the
            // dictionary.
            var valuePos = iesFunctions.GetValuesStartIndex(ldcLines);
            returnLdc.RemoveRange(valuePos, ldcLines.Count - valuePos);
            for (var i = 0; i < values.Count; i++)
            {
                var line = values[i];
                for (var j = 0; j < line.Count; j++)
                {
                    double dValue;
                    var itableValueString = line[j];
                    // A value with both a comma and a point treats the comma as a thousands
                    // separator, so "1,234.5" becomes "1234.5".
                    if (itableValueString.Contains(",") && itableValueString.Contains("."))
                    {
                        itableValueString = itableValueString.Replace(",", string.Empty);
                    }
                    // The sign is removed, so "-1.5" is scaled as 1.5.
                    if (itableValueString.Contains("-")) // because there might be some minus values on some lamp types
                    {
                        itableValueString = itableValueString.Replace("-", string.Empty);
                    }
                    // The first value that cannot be parsed stops all scaling.
                    if (!PhotometricConverter.ParseToDouble(itableValueString, out dValue))
                    {
                        valuesAdapted = true;
                        break;
                    }
                    // For example, 100 cd × 3 × 1.2 gives 360.
                    var itableValue = dValue * newLumenFactor * absoluteFluxFactor;
                    // Written with two decimals first, so 12.3456 becomes "12.35".
                    values[i][j] = itableValue.ToString(iValuesFormat, CultureInfo.InvariantCulture);
                }
                if (valuesAdapted)
                {
                    break;
                }
            }
            // The largest value, parsed again from the two-decimal strings.
            var maxvalue = values.Select(x => x.Value).SelectMany(x => x).Select(x =>
            {
                double inewvalue = 0;
                var itableValueString = x;
                if (itableValueString.Contains(",") && itableValueString.Contains("."))
                {
                    itableValueString = itableValueString.Replace(",", string.Empty);
                }
                PhotometricConverter.ParseToDouble(itableValueString, out inewvalue);
                return inewvalue;
            }).Max();
            // can be, that there are very low numbers lesser than 1 over the Y axis (means 0° should have 100.000 Candela and 90° has 0.5) without floats you will get a huge loss
            if (maxvalue < 10)
            {
                // Each branch chooses three decimals, so the rebuilt lines use "#0.000" whatever
                // the maximum is.
                iValuesFormat = "#0.000";
            }
            else if (maxvalue < 100)
            {
                iValuesFormat = "#0.000";
            }
            else if (maxvalue >= 100)
            {
                iValuesFormat = "#0.000";
            }
            
            // The two-decimal strings are formatted again, so "12.35" becomes "12.350". Each
            // dictionary entry becomes one space-separated line.
            for (var i = 0; i < values.Count; i++)
            {
                // Parsed with invariant culture, which fits the strings written above.
                var newline = values[i].Select(x => Convert.ToDouble(x, CultureInfo.InvariantCulture)).    
                    Select(x => x.ToString(iValuesFormat, CultureInfo.InvariantCulture)).Aggregate((str, next) => str + " " + next);
                returnLdc.Add(newline);
            }
            exportFormat = iValuesFormat;
            // Scaled lines on success, otherwise the untouched input.
            return (!valuesAdapted) ? returnLdc : ldcLines;
        }

        /// <summary>
        /// Rotates LDC ines.
        /// </summary>
        /// <param name="ldcLines"></param>
        /// <param name="rotation"></param>
        /// <returns>The rotated LDC as LDT file.</returns>
        private static File RotateLdcLines(IEnumerable<string> ldcLines, int rotation)
        {
            // Lines are joined with CR and turned into a File so that ConvertToLDT can read them.
            var ldcFile = new File(ldcLines.SelectMany(s => Encoding.ASCII.GetBytes(s + '\r')).ToArray());
            // The conversion result is not checked. Content that cannot be converted fails later
            // in LDTFile.Read.
            ConvertToLDT(ref ldcFile);
            // LDTFile.Read takes a path here, so the bytes go to a temporary file first.
            var tempPath = System.IO.Path.GetTempFileName();

            // In APIs from Dialux we don't have to close the file when writing, we don't have anything that explicitly writes a file to dialux API, however, here we write and then need to read without closing, this would cause a UnauthorizedAccess Exception otherwise
            var fs = new FileStream(tempPath, FileMode.Create);
            fs.Write(ldcFile.BinaryContent, 0, ldcFile.BinaryContent.Count());
            fs.Close();

            // The temporary file is deleted right after reading, so no temporary file stays behind
            // after a successful read.
            var ldtFile = LDTFile.Read(tempPath);
            System.IO.File.Delete(tempPath);
            // Rotates to the left by the mapped degree, as the LDT writer does.
            ldtFile.Rotate(new Rotation
            {
                Direction = Direction.Left,
                Degree = GetDegreeForRotationAngle(rotation)
            });
            var ms = new MemoryStream();
            // Written to memory instead of disk, and returned as a new File.
            LDTFile.Write(ldtFile, ms);
            return new File(ms.ToArray());
        }

        /// <summary>
        /// Rotates IES file.
        /// </summary>
        /// <param name="ldcLines"></param>
        /// <param name="rotation"></param>
        /// <param name="iValuesFormat">IES format.</param>
        /// <returns>The rotated IES lines.</returns>
        private static IEnumerable<string> RotateIES(IEnumerable<string> ldcLines, int rotation, string iValuesFormat)
        {
            // IES is rotated by going through LDT and converting back.
            var ldcFile = RotateLdcLines(ldcLines, rotation);
            // Converted with the given intensity format and the current static multiplier.
            ConvertToIES(ref ldcFile, iValuesFormat);
            // Split on the platform newline and each line trimmed.
            return Encoding.ASCII.GetString(ldcFile.BinaryContent).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(x => x.Trim());
        }

        /// <summary>
        /// Removes empty lines.
        /// </summary>
        /// <param name="ldcLines">The LDC lines.</param>
        /// <returns></returns>
        private static List<string> TrimLdcLines(List<string> ldcLines)
        {
            // For example, "  12\t34 " becomes "12 34", and whitespace-only lines are removed.
            return ldcLines.Select(x => x.Replace("\t", " ")).Select(ldcLine => ldcLine.Trim()).Where(ldcLine => !string.IsNullOrWhiteSpace(ldcLine)).ToList();
        }

        /// <summary>
        /// Reads case and LEO sizes in model axes. A known model argument replaces the stored
        /// static model, which is then read. An Unknown model type throws ArgumentException, and so
        /// does a leoIndex outside the model's LEO list.
        /// </summary>
        private static void GetModelDimensions(
            ref double caseX,
            ref double caseY,
            ref double caseZ, ref double leoX, ref double leoY, ref double leoZ, modelInformation modelInformation, int leoIndex)
        {
            // Only a known type is stored. Unknown keeps whatever ExportPhotometries set for the
            // current article or data item.
            if (modelInformation.Type != ModelType.Unknown)
            {
                _modelInformationmodelInf = modelInformation;
            }
            // Dispatches on the stored model, which is not always the argument.
            switch (_modelInformationmodelInf.Type)
            {
                case ModelType.M4D:
                    var m4D = new M4dDescr();
                    // Loads the M4D bytes and uses the first data item that has LEOs.
                    m4D.LoadFile(_modelInformationmodelInf.Content);

                    if (m4D.DataItems != null)
                    {
                        foreach (var dataItem in m4D.DataItems)
                        {
                            if (dataItem.Leos != null && dataItem.Leos.Count != 0)
                            {
                                // The LEO at leoIndex of that data item. An index past the list
                                // throws, and the caller turns that into false.
                                var leo = dataItem.Leos[leoIndex];
                                // Case sizes come from the data item, with axes swapped for
                                // 90-degree rotations.
                                var tempDataItemDimensions = GetDataItemDimensions(dataItem);
                                caseX = tempDataItemDimensions.Item1;
                                caseY = tempDataItemDimensions.Item2;
                                caseZ = tempDataItemDimensions.Item3;

                                var tempLeoDimensions = GetLeoDimensions(leo);
                                leoX = tempLeoDimensions.Item1;
                                leoY = tempLeoDimensions.Item2;
                                leoZ = tempLeoDimensions.Item3;

                                // The first LEO's rotation is tested, not the rotation of the LEO
                                // at leoIndex.
                                var tempLeoRotation = Convert.ToInt32(dataItem.Leos[0].Rotation.Z);
                                // When the data item is turned 90 degrees about Z and that LEO is
                                // not, the LEO's X and Y are swapped to match the case axes.
                                if (Convert.ToInt32(dataItem.Rotation.Z) % 180 == 90 &&
                                     tempLeoRotation % 180 == 0)
                                {
                                    var temp = leoX;
                                    leoX = leoY;
                                    leoY = temp;
                                }

                                // Only the first data item with LEOs is used.
                                break;
                            }
                        }
                    }

                    break;

                case ModelType.M3D:
                    var m3D = new M3dDescr();
                    // M3D gives case sizes directly from the model size, without rotation
                    // handling.
                    m3D.LoadM3d(_modelInformationmodelInf.Content);
                    caseX = m3D.Size.X;
                    caseY = m3D.Size.Y;
                    caseZ = m3D.Size.Z;

                    if (m3D.Leos != null && m3D.Leos.Count > 0)
                    {
                        // The LEO at leoIndex, with its own rotation swaps applied.
                        var tempLeoDimessions = GetLeoDimensions(m3D.Leos[leoIndex]);
                        leoX = tempLeoDimessions.Item1;
                        leoY = tempLeoDimessions.Item2;
                        leoZ = tempLeoDimessions.Item3;
                    }
                    break;

                default:
                    // No model is known: GetCaseAndLeoFromModel catches this and reports false.
                    throw new ArgumentException("Unknown model type");
            }
        }

        /// <summary>
        /// Swaps axes for each 90-degree rotation, in the order Z, X, Y. For example, size (1, 2,
        /// 3) with Z 90 becomes (2, 1, 3), and adding X 90 gives (2, 3, 1). Negative angles like
        /// -90 leave -90 after % 180 and do not swap.
        /// </summary>
        private static Tuple<double, double, double> GetDataItemDimensions(DataItemDescr dataItem)
        {
            var dataItemX = dataItem.Size.X;
            var dataItemY = dataItem.Size.Y;
            var dataItemZ = dataItem.Size.Z;
            // A rotation about Z exchanges X and Y.
            if ((dataItem.Rotation.Z % 180) == 90)
            {
                var temp = dataItemX;
                dataItemX = dataItemY;
                dataItemY = temp;
            }
            // A rotation about X exchanges Y and Z.
            if ((dataItem.Rotation.X % 180) == 90)
            {
                var temp = dataItemY;
                dataItemY = dataItemZ;
                dataItemZ = temp;
            }
            // A rotation about Y exchanges X and Z.
            if ((dataItem.Rotation.Y % 180) == 90)
            {
                var temp = dataItemX;
                dataItemX = dataItemZ;
                dataItemZ = temp;
            }
            return new Tuple<double, double, double>(dataItemX, dataItemY, dataItemZ);
        }

        /// <summary>
        /// Same swap rules as GetDataItemDimensions, applied to the LEO's own size and rotation.
        /// </summary>
        private static Tuple<double, double, double> GetLeoDimensions(LeoDescr leo)
        {
            var leoX = leo.Size.X;
            var leoY = leo.Size.Y;
            var leoZ = leo.Size.Z;
            if ((leo.Rotation.Z % 180) == 90)
            {
                var temp = leoX;
                leoX = leoY;
                leoY = temp;
            }
            // A rotation about X exchanges Z and Y, written in the opposite order but with the
            // same effect.
            if ((leo.Rotation.X % 180) == 90)
            {
                var temp = leoZ;
                leoZ = leoY;
                leoY = temp;
            }
            if ((leo.Rotation.Y % 180) == 90)
            {
                var temp = leoX;
                leoX = leoZ;
                leoZ = temp;
            }
            return new Tuple<double, double, double>(leoX, leoY, leoZ);
        }

        /// <summary>
        /// Gets the case and leo from model.
        /// </summary>
        /// <param name="caseX">The case length.</param>
        /// <param name="caseY">The case width.</param>
        /// <param name="caseZ">The case heigth.</param>
        /// <param name="leoX">Length of the leo.</param>
        /// <param name="leoY">The leo width.</param>
        /// <param name="leoZ">The leo height.</param>
        /// <param name="leoIndex"> The index of the leo.</param>
        private static void GetModelDimensions(
            ref double caseX,
            ref double caseY,
            ref double caseZ, ref double leoX, ref double leoY, ref double leoZ, int leoIndex)
        {
            // Passing Unknown makes the overload use the stored static model.
            modelInformation modInformation = new modelInformation();
            modInformation.Type = ModelType.Unknown;
            GetModelDimensions(ref caseX, ref caseY, ref caseZ, ref leoX, ref leoY, ref leoZ, modInformation, leoIndex);
        }

        /// <summary>
        /// Maps model axes to case fields without looking at the mounting: length is y, width is x,
        /// height is z. It always returns "Y". For example, (0.3, 1.2, 0.1) gives length 1.2, width
        /// 0.3 and height 0.1.
        /// </summary>
        private static string FillModelCaseValues(double x, double y, double z, ref double caseLength, ref double caseHeight, ref double caseWidth, bool wallMount)
        {
            caseLength = y;
            caseWidth = x;
            caseHeight = z;
            return "Y";
        }

        /// <summary>
        /// Picks LEO length and width from the model's LEO sizes by the same rules as
        /// FillLeoValues.
        /// </summary>
        private static void FillModelLeoValues(string length, bool rotateIes, ref double leoLength, ref double leoWidth,
            double x, double y, double z)
        {
            // With "Y", the length is y, and the width is x, or z when x is 0.
            if (length == "Y")
            {
                leoLength = y;
                leoWidth = ((x != 0) ? x : z);
            }
            else if (length == "X")
            {
                leoLength = x;
                leoWidth = ((y != 0) ? y : z);
            }
            else if (length == "Z")
            {
                leoLength = z;
                leoWidth = ((x != 0) ? x : y);
            }

            // When the length is still 0, the first nonzero axis that differs from the width is
            // used. z is tried before x, with y as the last choice.
            if (leoLength == 0)
            {
                if ((z != 0 && leoWidth != z) ||
                    (z != 0 && (z == y || z == x)))
                {
                    leoLength = z;
                }
                else if ((x != 0 && leoWidth != x) ||
                         (x != 0 && (x == y || x == z)))
                {
                    leoLength = x;
                }
                else
                {
                    leoLength = y;
                }
            }

            // The width fallback works the same way, compared with the chosen length.
            if (leoWidth == 0)
            {
                if ((z != 0 && leoLength != z) ||
                    (z != 0 && (z == y || z == x)))
                {
                    leoWidth = z;
                }
                else if ((x != 0 && leoLength != x) ||
                         (x != 0 && (x == y || x == z)))
                {
                    leoWidth = x;
                }
                else
                {
                    leoWidth = y;
                }
            }
            // The swap for rotated IES output, as in FillLeoValues.
            if (rotateIes)
            {
                var temp = leoLength;
                leoLength = leoWidth;
                leoWidth = temp;
            }
        }

        /// <summary>
        /// Gets the case and leo from model.
        /// </summary>
        /// <param name="caseLength">Length of the case.</param>
        /// <param name="caseWidth">Width of the case.</param>
        /// <param name="caseHeigth">The case heigth.</param>
        /// <param name="leoLength">Length of the leo.</param>
        /// <param name="leoWidth">Width of the leo.</param>
        /// <param name="wallmount">if set to <c>true</c> [wallmount].</param>
        /// <param name="rotateIes">if set to <c>true</c> [rotate ies].</param>
        /// <param name="leoIndex">The index of the leo.</param>
        /// <param name="modelInformation">The model information.</param>
        /// <returns>
        /// <c>true</c> if leo and case values could be read correctly, otherwise <c>false</c>.
        /// </returns>
        public static bool GetCaseAndLeoFromModel(ref double caseLength, ref double caseWidth, ref double caseHeigth,
            ref double leoLength, ref double leoWidth, bool wallmount, bool rotateIes, modelInformation modelInformation, int leoIndex)
        {
            // Any exception counts as failure. Sizes already assigned through ref stay as they
            // are.
            try
            {
                var x = 0.0;
                var y = 0.0;
                var z = 0.0;
                var length = 0.0;
                var width = 0.0;
                var height = 0.0;
                // Unknown uses the stored static model. Any other value replaces it first.
                if (modelInformation.Type == ModelType.Unknown)
                {
                    GetModelDimensions(ref x, ref y, ref z, ref length, ref width, ref height,leoIndex);
                }
                else
                {
                    GetModelDimensions(ref x, ref y, ref z, ref length, ref width, ref height, modelInformation, leoIndex);
                }
                // Case sizes come from the model's x/y/z. The LEO's x/y/z go through
                // FillModelLeoValues, so the LEO length is the model LEO's Y size, for example 0.6
                // for a 0.1 × 0.6 LEO.
                FillModelLeoValues(FillModelCaseValues(x, y, z, ref caseLength, ref caseHeigth, ref caseWidth, wallmount),
                    rotateIes, ref leoLength, ref leoWidth, length, width, height);
                return true;
            }
            catch
            {
                // Failures include an unknown model, an unreadable model and a LEO index out of
                // range.
                return false;
            }
        }

        /// <summary>
        /// Gets the case and leo from model.
        /// </summary>
        /// <param name="caseLength">Length of the case.</param>
        /// <param name="caseWidth">The case width.</param>
        /// <param name="caseHeigth">The case heigth.</param>
        /// <param name="leoLength">Length of the leo.</param>
        /// <param name="leoWidth">Width of the leo.</param>
        /// <param name="wallmount">if set to <c>true</c> if the luminaire is wall mounted.</param>
        /// <param name="rotateIes">if set to <c>true</c> [rotate ies].</param>
        /// <param name="leoIndex">The index of the leo.</param>
        /// <returns><c>true</c> if leo and case values could be read correctly, otherwise <c>false</c>. </returns>
        public static bool GetCaseAndLeoFromModel(ref double caseLength, ref double caseWidth, ref double caseHeigth, ref double leoLength, ref double leoWidth, bool wallmount, bool rotateIes, int leoIndex)
        {
            // Delegates with Unknown, so the stored static model is used.
            modelInformation modelInf = new modelInformation();
            modelInf.Type = ModelType.Unknown;
            return GetCaseAndLeoFromModel(ref caseLength, ref caseWidth, ref caseHeigth, ref leoLength, ref leoWidth, wallmount, rotateIes, modelInf ,leoIndex);
        }

        /// <summary>
        /// Calculates the difference between the distances of the c_planes.
        /// </summary>
        /// <param name="CPlaneValues">The array c_plane values</param>
        /// <returns>Returns the difference usually equal 90.
        /// <para>-1 if there are no or exactly two c_plane values.</para>
        /// </returns>
        private static double CalculateDeltaC(double[] CPlaneValues)
        {
            // -1 is returned when there are no C angles or exactly two.
            var dc = -1.0;
            try
            {
                // The spacing is taken between the second and third angle, for example 0, 15, 30
                // gives 15.
                if (CPlaneValues.Length > 2)
                {
                    dc = CPlaneValues[2] - CPlaneValues[1];
                }
                else if (CPlaneValues.Length == 1) // if just one c_planevalue is given, this is the distance of the c_planes
                {
                    // With one angle, that angle is taken as the spacing.
                    dc = CPlaneValues[0];
                }
            }
            catch
            {
                // should never happen
            }
            return dc;
        }

        /// <summary>
        /// Removes every character above U+007F, for example "Lümen" becomes "Lmen".
        /// </summary>
        private static string StripNonAsciiCharacters(string source)
        {
            return Regex.Replace(source, @"[^\u0000-\u007F]", string.Empty);
        }
        #endregion Private static methods
    }
}
