/*
 * Gathers search values for articles and writes them as SearchTableEntry rows. Some helpers open
 * their own DBA on _databasePath, close it in finally, and on error log it and return an empty
 * result. Others take the caller's DBA or query through _oleDatabaseAccess. WriteLorEntry and
 * WriteLdcEntry append one entry per language to a list the caller owns, skip entries the list
 * already contains, and throw when no photometry source is found. WriteLorEntry tries the light
 * emitting surface's own LDC first, while WriteLdcEntry tries lamp overrides first and falls back
 * to the surface LDC.
 */
using Dial.Data.OleDatabases;
using Dial.IO;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Import;
using Structure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using SearchTableWorks.Model;
using StructureEnums;
using SearchTableWorksEnums;
using File = Structure.File;

namespace SearchTableWorks
{
    /// <summary>
    /// This class is used to create a search table that makes
    /// it possible to cache all searchable information of articles.
    /// 
    /// This is because there are quite a few search criterias
    /// that are hard, expensive or impossible to search for directly on the database.
    /// </summary>
    public partial class SearchTableManager : IDisposable
    {

        #region Private functions

        #region Static search information

        /// <summary>
        /// Builds "&lt;type&gt;:&lt;productId&gt;;LdcFileId:&lt;fileId&gt;" from the first file of
        /// the modification. Subtype 1 uses the reference node as the product, and subtype 3 uses
        /// the Id of the first node returned by GetParentNodes(node, 2). For example, subtype 1,
        /// reference node 500 and file 42 give "Equipment:500;LdcFileId:42". Any other subtype
        /// leaves the type empty and the product 0, giving ":0;LdcFileId:42". A modification with
        /// no files throws inside the try, so the result is an empty string.
        /// </summary>
        private string GetLdcModificationEntry(Modification mod)
        {
            DBA dba = null;
            try
            {
                dba = new DBA(_databasePath);
                dba.OpenDBConnection();
                var id = mod.Files.First().ID;
                string filetype = string.Empty;
                int productid = 0;
                int subtypeid = dba.GetNodeSubTypeID(mod.ReferenceNodeId);
                if (subtypeid == 1)
                {
                    filetype = "Equipment";
                    productid = mod.ReferenceNodeId;
                }
                else if (subtypeid == 3)
                {
                    filetype = "Leo";
                    productid = dba.GetParentNodes(mod.ReferenceNodeId, 2).First().Id;
                }
                return $"{filetype}:{productid};LdcFileId:{id}";
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return string.Empty;
            }
            finally
            {
                // The null check covers a DBA constructor that threw before dba was assigned.
                dba?.CloseDBConnection();
            }
        }

        /// <summary>
        /// Flattens each accessory combination of the luminaire into one pair per accessory. For
        /// example, combination 7 with accessories A and B yields (7,A) and (7,B). A combination
        /// without accessories yields no pair. Errors are logged and give an empty list, which
        /// callers cannot tell apart from a luminaire with no accessories.
        /// </summary>
        private List<AccessoryAndCombiId> GetCombisWithAccessoriesForLuminaire(int articleNodeId)
        {
            DBA dba = null;
            try
            {
                dba = new DBA(_databasePath);
                dba.OpenDBConnection();
                return
                    dba.GetAccessoryCombinationsFromSelectedLuminaire(articleNodeId)
                        .Select(accCombiId => new {accCombiId, accessories = dba.GetAccessoriesFromAccessoryCombination(accCombiId)})
                        .SelectMany(x => x.accessories.Select(accessory => new AccessoryAndCombiId(x.accCombiId, accessory)))
                        .ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return new List<AccessoryAndCombiId>();
            }
            finally
            {
                dba?.CloseDBConnection();
            }
        }

        private Dictionary<int, List<Modification>> GetCombisWithModificationsForLuminaire(int articleNodeId, List<int> accCombiIds)
        {
            DBA dba = null;
            try
            {
                dba = new DBA(_databasePath);
                dba.OpenDBConnection();
                // WARNING: Always filling the modifications for all accCombis no matter what!
                var draftModifications = new Dictionary<int, List<Modification>>();
                // Keys the result by every combination returned for the luminaire, so a
                // combination id that repeats overwrites the earlier list.
                foreach (var accCombiId in dba.GetAccessoryCombinationsFromSelectedLuminaire(articleNodeId))
                {
                    var modificationNodeId = dba.GetModificationNodeId(articleNodeId, accCombiId);
                    var singleModification = dba.GetModification(modificationNodeId);
                    // Union keeps the combined modifications first and appends the single
                    // modification only if it is not already among them by Modification's
                    // equality.
                    var toModifications =
                        dba.GetModificationCombi(singleModification.ID)
                            .Modifications.Union(new[] {singleModification})
                            .ToList();
                    draftModifications[accCombiId] = toModifications;
                }
                return draftModifications;
            }
            catch (Exception exception)
            {
                // One failing combination discards everything collected so far and returns an
                // empty dictionary.
                _logger.Error(exception);
                return new Dictionary<int, List<Modification>>();
            }
            finally
            {
                dba?.CloseDBConnection();
            }
        }

        #endregion

        #region Lor LDC

        /// <summary>
        /// Gets the LDC from the leo. Writes it once per language.
        /// 
        /// Search index necessary because LDC filename is not searchable.
        /// </summary>
        /// <param name="leo"></param>
        /// <param name="articleId"></param>
        /// <param name="langIds"></param>
        /// <param name="productPart"></param>
        /// <param name="searchCategorie"></param>
        /// <param name="entries"></param>
        /// <param name="dba"></param>
        private void WriteLorEntry(LEO leo, int articleId, IEnumerable<int> langIds, ProductParts productPart, SearchCategories searchCategorie, List<SearchTableEntry> entries, DBA dba)
        {
            // Set by whichever source produces entries. If none does, the method throws at the
            // end.
            var ldcFound = false;
            SearchTableEntry entry;
            //Start: This part of the code applies to cases 2 and 4
            if (leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
            {
                // The ratio is read from the surface's own LDC file. The entry's parent id is the
                // surface id, so the same ratio stored for another part stays a distinct entry.
                var lor = GetLor(leo.LightEmittingSurface.LDC, dba);
                foreach (var lang in langIds)
                {
                    entry =
                        new SearchTableEntry(articleId, lang, productPart, searchCategorie, lor,
                            leo.LightEmittingSurface.ID);
                    // Relies on SearchTableEntry equality so that repeated calls with the same
                    // list add each entry once.
                    if (!entries.Contains(entry))
                    {
                        entries.Add(entry);
                    }
                }
                ldcFound = true;
            }
            // Reached only when the surface has no LDC. Both the surface and the chosen lamp
            // equipment must allow the lamp to override photometry.
            if (!ldcFound && leo.LightEmittingSurface != null && leo.LightEmittingSurface.LampCanOverridePhotometry) //This part of the code applies to cases 1.1, 1.2 (supposedly) and 8.1
            {
                Equipment lamp = null;
                if (leo.LampDataOptionals != null)
                {
                    // Sorts the LEO's own optionals list in place and takes the first element
                    // after sorting as the candidate lamp.
                    leo.LampDataOptionals.Sort();
                    if (leo.LampDataOptionals.Count > 0)
                    {
                        lamp = leo.LampDataOptionals[0].Equip;
                    }
                }
                // A mandatory LampData wins over the sorted optional chosen above.
                if (leo.LampData != null)
                {
                    lamp = leo.LampData.Equip;
                }
                if (lamp != null && lamp.LampCanOverridePhotometry && lamp.PhotometryFile != null)
                {
                    var lor = GetLor(lamp.PhotometryFile, dba);
                    foreach (var lang in langIds)
                    {
                        entry =
                            new SearchTableEntry(articleId, lang, productPart, searchCategorie, lor,
                                lamp.ID);
                        if (!entries.Contains(entry))
                        {
                            entries.Add(entry);
                        }
                    }
                    ldcFound = true;
                }
            }
            //End: This part of the code applies to cases 1.1, 1.2 (supposedly), 2, 4 and 8.1

            if (!ldcFound)
            {
                // Not caught here, so the caller decides whether a missing LDC stops the article.
                throw new Exception("No LDC found.");
            }
        }

        /// <summary>
        /// Fetches the file by ID through the DBA, parses its binary content with PhotometryParser
        /// in TotalLuminousFlux mode, and returns the parsed LightOutputRatio.
        /// </summary>
        private double GetLor(File file, DBA dba)
        {
            var fileDetails = dba.GetFile(file.ID, true);
            var parser = new PhotometryParser(LorReturnMode.TotalLuminousFlux);
            var ms = new MemoryStream(fileDetails.BinaryContent);
            var eulumdat = parser.Parse(ms);
            return eulumdat.LightOutputRatio;
        }

        #endregion

        #region LDC numbers

        /// <summary>
        /// Stores LDC file ids as search values, so a search by LDC file can find the article.
        /// Sources are tried in this order: the equipment's file, the lamp's file, the module's
        /// files, the first optional lamp with a file, and finally the surface LDC. Each source
        /// uses its own node id as parent id.
        /// </summary>
        private void WriteLdcEntry(LEO leo, int articleId, IEnumerable<int> langIds, ProductParts productPart, SearchCategories searchCategorie, List<SearchTableEntry> entries)
        {
            var ldcFound = false;
            SearchTableEntry entry;
            //This part of the code applies to cases 1.1, 1.2 (supposedly), 8.1 and 8.2
            if (leo.LightEmittingSurface.LampCanOverridePhotometry) //Case 1.1, 1.2 (supposedly) and 8.1
            {
                //First we try to get the photometric file from the LampDataOptional
                Equipment lamp = null;
                // Same lamp choice as in WriteLorEntry: the first of the sorted optionals,
                // replaced by LampData.Equip when LampData exists.
                if (leo.LampDataOptionals != null)
                {
                    leo.LampDataOptionals.Sort();
                    if (leo.LampDataOptionals.Count > 0)
                    {
                        lamp = leo.LampDataOptionals[0].Equip;
                    }
                }
                if (leo.LampData != null)
                {
                    lamp = leo.LampData.Equip;
                }
                // This step reads the photometry file of the equipment itself, not of the lamp
                // under it.
                if (lamp != null && lamp.LampCanOverridePhotometry && lamp.PhotometryFile != null)
                {
                    var fileId = lamp.PhotometryFile.ID;
                    foreach (var lang in langIds)
                    {
                        entry =
                            new SearchTableEntry(articleId, lang, productPart, searchCategorie, fileId,
                                lamp.ID);
                        if (!entries.Contains(entry))
                        {
                            entries.Add(entry);
                        }
                    }
                    ldcFound = true;
                }
                //If we haven't found any file in the LampData Optionals, then we go to LampData
                //Case 1.2 (s) applies here, and case 8.2 if there is only one equipment
                if (!ldcFound && leo.LampData != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LampData.Lamp != null && leo.LampData.Lamp.PhotometryFile != null)
                {
                    var fileId = leo.LampData.Lamp.PhotometryFile.ID;
                    foreach (var lang in langIds)
                    {
                        entry =
                            new SearchTableEntry(articleId, lang, productPart, searchCategorie, fileId,
                                leo.LampData.Lamp.ID);
                        if (!entries.Contains(entry))
                        {
                            entries.Add(entry);
                        }
                    }
                    ldcFound = true;
                }
                //If we haven't found any file in the Lamp under the LampData, then we go to LampData but now we look at the Module
                if (!ldcFound && leo.LampData != null && leo.LampData.Module != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LightEmittingSurface.LampCanOverridePhotometry)
                {
                    List<File> files;
                    if (GetPhotometricFiles(leo.LampData.Module, out files))
                    {
                        if (files != null)
                        {
                            foreach (var file in files)
                            {
                                var fileId = file.ID;
                                foreach (var lang in langIds)
                                {
                                    entry =
                                        new SearchTableEntry(articleId, lang, productPart, searchCategorie, fileId,
                                            leo.LampData.Module.ID);
                                    if (!entries.Contains(entry))
                                    {
                                        entries.Add(entry);
                                    }
                                }
                            }
                            ldcFound = true;
                        }
                    }
                }
                //If there are several equipments then it could be the case that the last one has the photometric file that we are searching for
                //And in this case we should go through all the lamps to be able to find these scenarios
                foreach (var lampData in leo.LampDataOptionals)
                {
                    if (lampData.Equip.LampCanOverridePhotometry && lampData.Lamp != null && lampData.Lamp.PhotometryFile != null)
                    {
                        var fileId = lampData.Lamp.PhotometryFile.ID;
                        foreach (var lang in langIds)
                        {
                            entry =
                                new SearchTableEntry(articleId, lang, productPart, searchCategorie, fileId,
                                    lampData.Lamp.ID);
                            if (!entries.Contains(entry))
                            {
                                entries.Add(entry);
                            }
                        }
                        ldcFound = true;
                        break;
                    }
                }
            }
            //This part of the code applies to cases 2 and 4
            if (!ldcFound && leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
            {
                var fileId = leo.LightEmittingSurface.LDC.ID;
                foreach (var lang in langIds)
                {
                    entry =
                        new SearchTableEntry(articleId, lang, productPart, searchCategorie, fileId,
                            leo.LightEmittingSurface.ID);
                    if (!entries.Contains(entry))
                    {
                        entries.Add(entry);
                    }
                }
                ldcFound = true;
            }
            // Thrown to the caller, as in WriteLorEntry.
            if (!ldcFound)
            {
                throw new Exception("No LDC found.");
            }
        }

        #endregion

        #region Lum cie

        /// <summary>
        /// Returns the SingleValue stored for the article and the attribute whose ReplicationID
        /// matches, parsed with the invariant culture. It returns 0 when the attribute is unknown
        /// or has no value row, so a stored 0 looks the same as a missing value.
        /// </summary>
        private double GetNumericLumSearchInfo(int articleNodeId, string replicationId)
        {
            var attributeId = GetAttributeIdFromReplicationId(replicationId);
            if (attributeId != 0)
            {
                // Placeholders such as [ArticleNodeID:] are bound by the parameters of the same
                // name added below.
                const string query = "SELECT SingleValue FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [AttributeID:]";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("[ArticleNodeID:]", OleDbType.Integer, articleNodeId));
                parameters.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId));
                var dt = _oleDatabaseAccess.ExecuteDBQuery(query, parameters, false);
                if (dt.Rows.Count > 0)
                {
                    return Convert.ToDouble(dt.Rows[0][0], CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }

        /// <summary>
        /// Takes the first matching AttributeID. It returns 0 when no attribute has this
        /// ReplicationID, and callers treat 0 as not found.
        /// </summary>
        private int GetAttributeIdFromReplicationId(string replicationId)
        {
            const string query = "SELECT AttributeID FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarChar, replicationId));
            var dt = _oleDatabaseAccess.ExecuteDBQuery(query, parameters, false);
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return 0;
        }

        private string GetLumSearchAttributeTranslation(string replicationId, int langId)
        {
            var lang = langId;
            // Only language ids 0, 1031 and 2057 are queried as given. Any other id falls back to
            // 0: for example, 1036 looks up the LanguageID 0 text.
            if (langId != 0 && langId != 1031 && langId != 2057)
            {
                lang = 0;
            }
            // Looks up the attribute again on each call, so every translation costs two queries.
            var attributeId = GetAttributeIdFromReplicationId(replicationId);
            if (attributeId != 0)
            {
                const string query = "SELECT DisplayName FROM LS_AttributeText WHERE AttributeID = [AttributeID:] AND LanguageID = [LanguageID:]";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId));
                parameters.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, lang));
                var dt = _oleDatabaseAccess.ExecuteDBQuery(query, parameters, false);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0][0].ToString();
                }
            }
            // An unknown attribute or a missing text row both give an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Only infos with DialDefined set to 1 count. Returns null when the article has no such
        /// info of the requested type.
        /// </summary>
        private Information GetInfoFromArticle(Article article, InfoTypes infoType)
        {
            return
                article.Infos.FirstOrDefault(
                    info => info.InformationTypeID == (int)infoType && info.DialDefined == 1);
        }

        #endregion

        #region LightSources

        /// <summary>
        /// Gets the name of the light sources. More or less a copy of GetArticleLightsourceNames in SearchFacadeText,
        /// that one is private though, and hence cannot be used here.
        /// </summary>
        /// <param name="equipmentId"></param>
        /// <param name="langId"></param>
        /// <param name="dba"></param>
        /// <returns></returns>
        public static IList<LampGeometry> GetEquipmentLamps(int equipmentId, int langId, DBA dba)
        {
            // Walks the top nodes of the equipment and their direct subnodes. It collects lamp
            // nodes found there and lamp nodes one level under an OptionalSubdivision node, in
            // traversal order. Lamps nested deeper are not visited.
            List<LampGeometry> lampGeometries = new List<LampGeometry>();

            //// We retrieve the equipment's subnodes
            foreach (var topNode in dba.GetTopNodes(equipmentId))
            {
                foreach (var subNode in dba.GetSubNodes(topNode.Id))
                {
                    //// For an equipment with light source : we retrieve the lamp
                    //// v1.4.0.2295: Fix the sub-type to be compliant with STG
                    if (subNode.Type == NodeTypes.LampAndLDCDefinition && subNode.SubType == NodeSubTypes.Lamp)
                    {
                        // Each lamp geometry is loaded in the requested language. Duplicates are
                        // not filtered, so a lamp reachable twice is listed twice.
                        var lampGeometry = dba.GetLampUsingFileCache(subNode.Id, langId);
                        lampGeometries.Add(lampGeometry);
                    }

                    //// For modular systems : we retrieve the node's module lamps
                    if (subNode.Type == NodeTypes.OptionalSubdivision)
                    {
                        //// Browse node's subnodes
                        foreach (var lampNode in dba.GetSubNodes(subNode.Id))
                        {
                            //// We are looking for modular light sources
                            if (lampNode.Type == NodeTypes.LampAndLDCDefinition && lampNode.SubType == NodeSubTypes.Lamp)
                            {
                                var lampGeometry = dba.GetLampUsingFileCache(lampNode.Id, langId);
                                lampGeometries.Add(lampGeometry);
                            }
                        }
                    }
                }
            }

            return lampGeometries;
        }

        /// <summary>
        /// Queries with language 0 and counts as absolute only when exactly one lamp is found and
        /// its LampData marks absolute photometry. Zero lamps or two lamps give false.
        /// </summary>
        private bool IsAbsolutePhotometryEquipment(Equipment equipment, DBA dba)
        {
            var lamps = GetEquipmentLamps(equipment.ID, 0, dba);
            return lamps.Count == 1 && lamps[0].LampData.IsAbsolutePhotometry;
        }

        /// <summary>
        /// Returns null for a null article or language list, and otherwise a possibly empty list.
        /// Each name gets one entry per language, using the translation for that language or the
        /// name's Content when there is none.
        /// </summary>
        private List<SearchTableEntry> GetArticleLightSourceNames(Article art, IEnumerable<int> languages)
        {
            if (art == null || languages == null)
            {
                return null;
            }
            List<DataItem> dataItems;
            try
            {
                // A failure to read the data items is swallowed, and the method then returns an
                // empty list.
                dataItems = ULDEngine.GetDataItems(art);
            }
            catch (Exception)
            {
                dataItems = new List<DataItem>();
            }
            var moduleIds = new List<int>();
            var entries = new List<SearchTableEntry>();
            foreach (var dataItem in dataItems)
            {
                // Throws only when there is exactly one data item and it has no LEO. With several
                // data items, an empty LEO list is just skipped.
                if (dataItems.Count == 1 && dataItem.LEOList.Count == 0)
                {
                    throw new Exception("No light emitting surface found.");
                }
                //// For each LEO
                foreach (var leo in dataItem.LEOList)
                {
                    //// Get the non modular light sources
                    if (leo.LampData != null && leo.LampData.Module != null)
                    {
                        // moduleIds makes each module produce entries once per article, even when
                        // several LEOs share it.
                        var module = leo.LampData.Module;
                        if (!moduleIds.Contains(module.ID))
                        {
                            var isSpecial = false;
                            foreach (var info in module.Infos)
                            {
                                // The module counts only if a DialDefined info of type 0x24 has a
                                // positive NumericContent. A module without a name is skipped and
                                // may be checked again by a later LEO.
                                if (info.DialDefined == 1 && info.InformationTypeID == 0x24 && info.NumericContent > 0)
                                {
                                    isSpecial = true;
                                    break;
                                }
                            }
                            if (isSpecial && module.Name != null)
                            {
                                moduleIds.Add(module.ID);
                                foreach (var lang in languages)
                                {
                                    var entry = new SearchTableEntry(art.ID, lang, ProductParts.Other, SearchCategories.LightSourceName) { ParentId = module.ID };
                                    entry.Value = module.Name.Translations.ContainsKey(lang) ? module.Name.Translations[lang] : module.Name.Content;
                                    entries.Add(entry);
                                }
                            }
                        }
                        // For a LEO with a module, the lamp and the optional lamps below are never
                        // read, whether or not the module produced entries.
                        continue;
                    }
                    //// Get the modular light sources
                    if (leo.LampData != null && leo.LampData.Lamp != null)
                    {
                        // Lamp names are not deduplicated, so a lamp shared by several LEOs gives
                        // repeated entries.
                        foreach (var lang in languages)
                        {
                            var entry = new SearchTableEntry(art.ID, lang, ProductParts.Other, SearchCategories.LightSourceName) { ParentId = leo.LampData.Lamp.ID };
                            entry.Value = leo.LampData.Lamp.Name.Translations.ContainsKey(lang) ? leo.LampData.Lamp.Name.Translations[lang] : leo.LampData.Lamp.Name.Content;
                            entries.Add(entry);
                        }
                    }
                    // Every optional lamp with a geometry adds its own name entries next to the
                    // mandatory lamp's entries.
                    foreach (var lampData2 in leo.LampDataOptionals)
                    {
                        var lampGeometry = lampData2.Lamp;
                        if (lampGeometry != null)
                        {
                            foreach (var lang in languages)
                            {
                                var entry = new SearchTableEntry(art.ID, lang, ProductParts.Other, SearchCategories.LightSourceName) { ParentId = lampGeometry.ID };
                                entry.Value = lampGeometry.Name.Translations.ContainsKey(lang) ? lampGeometry.Name.Translations[lang] : lampGeometry.Name.Content;
                                entries.Add(entry);
                            }
                        }
                    }
                }
            }
            return entries;
        }

        #endregion

        #endregion

    }
}
