/*
 * Supplies SQL text and lookup helpers for the partial SearchTableManager class. SqlCommands picks
 * its target table, SearchTable or LampSearchTable, from one static SearchTableType property. That
 * property must be set before any of the command strings are read, and every manager instance
 * shares it. The lookup helpers keep results in instance fields that fill on first use, so
 * repeated lookups skip the database. The file also gathers photometric files from a module by
 * checksum, and Dispose closes the connection, the background worker and the table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using Dial.Data.OleDatabases;
using SearchTableWorks.Model;
using Structure;
using StructureEnums;
using Article = Structure.Article;
using Color = StructureEnums.Color;
using File = Structure.File;
using SearchTableWorks.StructureReaders;
using SearchTableWorksEnums;

namespace SearchTableWorks
{
    public partial class SearchTableManager : IDisposable
    {
        /// <summary>
        /// Bracketed placeholders such as [LangId:] are matched to named parameters passed with the
        /// command, as GetLumDistFromId does with LumDistTypeId and LangId. Every table-specific
        /// string checks SearchTableType only at the moment it is read.
        /// </summary>
        private static class SqlCommands
        {
            /// <summary>
            /// To get the right table to search in: Either PluginData or LampData.
            /// </summary>
            public static SearchTableType SearchTableType { get; set; }

            /// <summary>
            /// Removes every row of one article from the selected search table, so entries can be
            /// written again without duplicating old ones.
            /// </summary>
            public static string DeleteSearchTableEntries
            {
                get
                {
                    if (SearchTableType == SearchTableType.PluginData)
                    {
                        return "Delete * FROM SearchTable WHERE ArticleNodeId = " + "[ArtID:];";
                    }
                    return "Delete * FROM LampSearchTable WHERE ArticleNodeId = " + "[ArtID:];";
                }
            }

            /// <summary>
            /// The VALUES placeholders follow the same order as the column list, so a column added
            /// on one side needs a matching placeholder on the other.
            /// </summary>
            public static string InsertSearchTableEntry
            {
                get
                {
                    if (SearchTableType == SearchTableType.PluginData)
                    {
                        return "INSERT INTO SearchTable ( ArticleNodeId, LanguageId, ProductPart, Category, [Value], NumericValue, Id, ParentId ) VALUES ( [ArtId:], [LangId:], [ProdPart:], [Cat:], [Val:], [NumVal:], [IdVal:], [Parent:] );";
                    }
                    return "INSERT INTO LampSearchTable ( ArticleNodeId, LanguageId, ProductPart, Category, [Value], NumericValue, Id, ParentId ) VALUES ( [ArtId:], [LangId:], [ProdPart:], [Cat:], [Val:], [NumVal:], [IdVal:], [Parent:] );";
                }
            }

            /// <summary>
            /// LanguageId is fixed by the WHERE clause, so it is left out of the selected columns.
            /// </summary>
            public static string PreFilterLangIdString
            {
                get
                {
                    if (SearchTableType == SearchTableType.PluginData)
                    {
                        return "SELECT ArticleNodeId, ProductPart, Category, [Value], NumericValue, Id, ParentId FROM SearchTable WHERE LanguageId = [LangId:]";
                    }
                    return "SELECT ArticleNodeId, ProductPart, Category, [Value], NumericValue, Id, ParentId FROM LampSearchTable WHERE LanguageId = [LangId:]";
                }
            }

            /// <summary>
            /// Command to check lang dep infos up to languages with at least one name.
            /// </summary>
            public static string CheckLangDepInfosForLanguage
            {
                // The count is aliased CountID, so callers read the result under that column name.
                get { return "SELECT COUNT(ID) AS CountID FROM LanguageDependentInfo WHERE LanguageID=[langId]"; }
            }

            /// <summary>
            /// DISTINCT together with an equality filter returns at most one row, so any returned
            /// row means the language already has entries.
            /// </summary>
            public static string CheckSearchTableForLanguage
            {
                get
                {
                    if (SearchTableType == SearchTableType.PluginData)
                    {
                        return "SELECT DISTINCT LanguageID FROM SearchTable WHERE LanguageID=[langId]";
                    }
                    return "SELECT DISTINCT LanguageID FROM LampSearchTable WHERE LanguageID=[langId]";
                }
            }

            /// <summary>
            /// Grouping on type and language and then keeping only type 1 yields each qualifying
            /// language once, however many rows it has.
            /// </summary>
            public static string GetUsedLanguages
            {
                get
                {
                    // Only languages with at least one LanguageDependentInfo row of type 1 are
                    // returned.
                    return "SELECT LanguageDependentInfo.LanguageID FROM LanguageDependentInfo GROUP BY LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.LanguageID HAVING (((LanguageDependentInfo.LanguageDependentInfoTypeID)=1));";
                }
            }
        }

        /// <summary>
        /// The cache key joins MountingType, DialDefined and langId with colons, e.g. 3, 1 and 1031
        /// give "3:1:1031". Whatever structDba returns is stored, so the same key never queries
        /// again for the life of the manager.
        /// </summary>
        private object GetValueFromMountingNode(Mounting mounting, int langId, DBA structDba)
        {
            var key = mounting.MountingType + ":" + mounting.DialDefined + ":" + langId;

            object result;
            if (_mountingTypeNameCache.ContainsKey(key))
            {
                result = _mountingTypeNameCache[key];
            }
            else
            {
                result = structDba.GetMountingTypeName(mounting.MountingType, mounting.DialDefined, langId);
                _mountingTypeNameCache.Add(key, result);
            }

            return result;
        }

        private string GetLumDistFromId(int lumDistTypeId, int langId, DBA structDba)
        {
            // Language 0 is looked up as 2057, the id labelled en-GB elsewhere in this class.
            if (langId == 0)
            {
                langId = 2057;
            }

            var result = string.Empty;
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var idParameter = new OleDatabaseCommandParameter("LumDistTypeId", OleDbType.Integer, lumDistTypeId);
            var langIdParameter = new OleDatabaseCommandParameter("LangId", OleDbType.Integer, langId);
            parameters.Add(idParameter);
            parameters.Add(langIdParameter);
            var lumDistTypeDataTable = structDba.ExecuteDBQuery("SELECT Content FROM LumDistType WHERE ID=[LumDistTypeId:] " +
                                                                "AND LanguageID=[LangId:]", parameters);

            // Only the first matching row is read; with no row the method returns the empty
            // string.
            if (lumDistTypeDataTable.Rows.Count > 0)
            {
                result = (string)lumDistTypeDataTable.Rows[0]["Content"];
            }

            return result;
        }

        /// <summary>
        /// Returns the NumericContent of the first Information with DialDefined above 0 and the
        /// requested type. A missing info and a stored 0 both yield 0.
        /// </summary>
        private static double GetInfoNumericContent(BasicObject basicObject, StructureEnums.InfoTypes infoType)
        {
            foreach (Information info in basicObject.Infos)
            {
                if (info.DialDefined > 0 && info.InformationTypeID == (int)infoType)
                {
                    return info.NumericContent;
                }
            }
            return 0;
        }

        /// <summary>
        /// Each resource is checked for null, so Dispose also works when the connection, worker or
        /// table was never created. The connection is closed only while its state is Open.
        /// </summary>
        public void Dispose()
        {
            if (_oleDatabaseAccess != null)
                if (_oleDatabaseAccess.State == ConnectionState.Open)
                    _oleDatabaseAccess.CloseDBConnection();
            if (_backgroundWorker != null)
            {
                _backgroundWorker.Dispose();
            }
            if (_table != null)
            {
                _table.Dispose();
            }
        }

        /// <summary>
        /// Only requests cancellation; the worker's own code has to notice CancellationPending and
        /// stop. _backgroundWorker must exist, and CancelAsync throws if the worker does not
        /// support cancellation.
        /// </summary>
        public void CancelSearchTableCreation()
        {
            if (!_backgroundWorker.CancellationPending)
            {
                _backgroundWorker.CancelAsync();
            }
        }

        private void CompressDatabase(DBA dba)
        {
        }

        /// <summary>
        /// Gets all available photometric files of the products found in the passed module.
        /// </summary>
        /// <param name="module">The module to check for products with photometric files.</param>
        /// <param name="photometricFiles">List of all photometric files found in the module.</param>
        /// <returns>true if any photometric files were found, otherwise false</returns>
        private static bool GetPhotometricFiles(Module module, out List<File> photometricFiles)
        {
            // The list is created before the null check, so callers always receive a non-null
            // list, even when the method returns false.
            photometricFiles = new List<File>();
            if (module == null)
            {
                return false;
            }

            Dictionary<string, File> photometricFileDictionary = new Dictionary<string, File>();
            File currentPhotometricFile;
            // In both measurement-module cases the first photometric file found is returned at
            // once, and the per-channel pass below is skipped. If no file is found, control falls
            // through to that pass.
            if (module.NodeSubType == (int)NodeSubTypes.PhotometricMeasurementModule)
            {
                // case PEF: photometric body is specified as a measurement module with photometric equipment below
                foreach (Geometry geometry in module.Geometries)
                {
                    if (geometry is PhotometricGeometry)
                    {
                        foreach (File file in geometry.Files)
                        {
                            if (file.NodeSubType == (int)FileTypes.Photometrics)
                            {
                                photometricFiles.Add(file);
                                return true;
                            }
                        }
                    }
                }
            }
            else if (module.NodeSubType == (int)NodeSubTypes.LampPhotometricMeasurementModule)
            {
                // case PEF: lamp photometry whose files are stored in module files - not channel files
                foreach (Channel channel in module.Channels)
                {
                    foreach (Geometry geometry in channel.Geometries)
                    {
                        foreach (File file in geometry.Files)
                        {
                            if (file.NodeSubType == (int)FileTypes.Photometrics)
                            {
                                // As in the measurement-module case, the first match ends the
                                // whole method with a single file.
                                photometricFiles.Add(file);
                                return true;
                            }
                        }
                    }
                }
            }

            // case LDT/IES
            if (module.Channels == null)
            {
                return false;
            }
            // Each channel contributes at most one file. A match in an Equipment stops the scan of
            // that channel. A match in a LampGeometry is kept, but the scan goes on, so a later
            // geometry can replace it.
            foreach (Channel channel in module.Channels)
            {
                // goal: one photometric file per channel
                currentPhotometricFile = null;

                // search in equipments and lamps
                foreach (Geometry geometry in channel.Geometries)
                {
                    if (geometry is Equipment)
                    { // equipment
                        if (geometry.Files == null)
                        {
                            continue;
                        }
                        foreach (File file in geometry.Files)
                        {
                            if (file.NodeSubType == (int)FileTypes.Photometrics)
                            {
                                currentPhotometricFile = file;
                                break;
                            }
                        }
                        // currentPhotometricFile is not reset per geometry. A file already taken
                        // from an earlier LampGeometry therefore also ends the scan at the next
                        // Equipment whose Files is not null.
                        if (currentPhotometricFile == null)
                        {
                            continue;
                        }
                        break;
                    }
                    else if (geometry is LampGeometry)
                    {
                        // possible for light sources - files are stored dynamically in light source geometry
                        if (geometry.Files == null)
                        {
                            continue;
                        }
                        foreach (File file in geometry.Files)
                        {
                            if (file.NodeSubType == (int)FileTypes.Photometrics)
                            {
                                currentPhotometricFile = file;
                                break;
                            }
                        }
                    }
                }
                if (currentPhotometricFile != null)
                {
                    // Keying by Checksum merges channels that carry the same file. For example,
                    // three channels where two files share a checksum yield two files, and the
                    // later channel's File object replaces the earlier one.
                    photometricFileDictionary[currentPhotometricFile.Checksum] = currentPhotometricFile;
                }
            }
            photometricFiles = new List<File>(photometricFileDictionary.Values);
            return photometricFiles.Count > 0;
        }

        /// <summary>
        /// On the first call, the whole ProductType table is read into a map from id to language to
        /// label. Every later call answers from memory, so rows changed afterwards are not seen. An
        /// unknown id or language gives the empty string, and _oleDatabaseAccess must be usable on
        /// the first call.
        /// </summary>
        private string GetLazyProductTypeNames(int id, int lcid)
        {
            if (_productTypeNames == null)
            {
                var table = _oleDatabaseAccess.ExecuteDBQuery("SELECT ID, LanguageID, Label FROM ProductType");
                var tempProductTypeNameTranslations = new Dictionary<int, Dictionary<int, string>>();
                foreach (DataRow row in table.Rows)
                {
                    var prodTypeId = Convert.ToInt32(row["ID"]);
                    var langId = Convert.ToInt32(row["LanguageID"]);
                    var translation = Convert.ToString(row["Label"]);
                    if (!tempProductTypeNameTranslations.ContainsKey(prodTypeId))
                    {
                        tempProductTypeNameTranslations.Add(prodTypeId, new Dictionary<int, string>());
                    }
                    // When the table has several rows for the same id and language, the first
                    // label read wins.
                    if (!tempProductTypeNameTranslations[prodTypeId].ContainsKey(langId))
                    {
                        tempProductTypeNameTranslations[prodTypeId].Add(langId, translation);
                    }
                }

                // The LCID 0 fallbacks are added before the map is assigned, so a lookup with lcid
                // 0 can find the en-GB label.
                AddInvariantProductTypeTranslations(tempProductTypeNameTranslations);
                _productTypeNames = tempProductTypeNameTranslations;
            }

            if (_productTypeNames.ContainsKey(id) && _productTypeNames[id].ContainsKey(lcid))
            {
                return _productTypeNames[id][lcid];
            }
            return string.Empty;
        }

        /// <summary>
        /// Duplicate the translation of the lang id to LCID 0.
        /// </summary>
        /// <param name="tempProductTypeNameTranslations">Dictionary to add LCID 0 translations to.</param>
        private void AddInvariantProductTypeTranslations(Dictionary<int, Dictionary<int, string>> tempProductTypeNameTranslations)
        {
            foreach (var productTypeToLanguages in tempProductTypeNameTranslations)
            {
                foreach (var languageToTranslation in productTypeToLanguages.Value)
                {
                    // langId en-GB
                    if (languageToTranslation.Key == 2057 && !tempProductTypeNameTranslations[productTypeToLanguages.Key].ContainsKey(0))
                    {
                        tempProductTypeNameTranslations[productTypeToLanguages.Key].Add(0, languageToTranslation.Value);
                        // The break leaves the inner loop right after Add changed the dictionary
                        // being enumerated; continuing that enumeration would throw
                        // InvalidOperationException.
                        break;
                    }
                }
            }
        }
    }
}
