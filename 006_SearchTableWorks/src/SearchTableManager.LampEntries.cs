/*
 * Builds the search-table rows for one lamp and inserts them through the shared OLE database
 * connection. The method takes the requested product part/search category pairs one at a time and
 * turns each into SearchTableEntry objects, usually one per requested language. Values come from
 * lamp properties, language-dependent infos, a design category looked up in the structure
 * database, or attached files. Group parts go to GetGroupIndex and AddGroupEntry, and file-based
 * categories go to AddLampAdditionalFileIdToEntry. All entries are collected in a list before any
 * insert runs. Failures are reported through AddErrorToList, and unknown lamp categories are
 * remembered once in _unimplementedCombinations.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using Dial.Data.OleDatabases;

using PhotometrySuite.Core;
using PhotometrySuite.Import;
using PhotometrySuite.Import.Interfaces;

using Structure;

using SearchTableWorksEnums;

using ZipDeCompressor;


namespace SearchTableWorks
{
    public partial class SearchTableManager : IDisposable
    {
        #region "Write Nag Search Table Entries"

        /// <summary>
        /// Writes all information on the relevant lamp into the search table.
        /// </summary>
        /// <param name="articleNodeId"> Id of the article node associated with the current lamp, or -1 if no article node is associate with current lamp</param>
        /// <param name="lamp">Lamp for which to generate search table entries </param>
        /// <param name="langIds">Ids of the languages for which to create search table entries</param>
        /// <param name="infosToUse">Enumeration of for which ProductPartis/SearchCategory combinations</param>
        /// <param name="category">Only for this category search table entries are generated, if it equal allCategories (50)/allParts (50), all possibl categories/parts are generated</param>
        /// <param name="structDba">Access to  product structure database</param>
        /// <param name="nagMode">If true no error counts in the return value if an error occurs, write error list and return NagModeWriteError instead</param>
        /// <returns></returns>
        private NonQueryResult WriteLampInSearchTable(
            int articleNodeId, LampGeometry lamp, IEnumerable<int> langIds,
            IEnumerable<KeyValuePair<ProductParts, SearchCategories>> infosToUse, SearchCategories category, Boolean nagMode,
            DBA structDba)
        {
            #region "Input Checks"

            // A null langIds list fails at once with ArgumentNullException instead of quietly
            // producing no rows. An empty list passes this check, and then no category handled in
            // the lamp switch below can create a row, because each one loops over langIds.
            if (langIds == null)
            {
                throw new ArgumentNullException("langIds");
            }

            // Only langIds and infosToUse are checked. lamp is dereferenced in the next guard,
            // outside any try block, so a null lamp throws NullReferenceException to the caller
            // instead of returning Error. structDba is used only by the Power (absolute
            // photometry) and DesignNumber cases, inside the per-pair try, so a null there is
            // recorded as an entry error.
            if (infosToUse == null)
            {
                throw new ArgumentNullException("infosToUse");
            }

            #endregion "Input Checks"

            // Starts as NotExecuted. The two early returns below hand this value back unchanged,
            // so a caller can tell "nothing attempted" apart from Success and Error.
            NonQueryResult doWriteResult = NonQueryResult.NotExecuted;

            //Skip file if lamp has been deleted and is relevant for the normal, absolute searchtable
            if (articleNodeId < 0 && lamp.LampData.IsAbsolutePhotometry)
            {
                // Taken when the article node id is negative and the lamp uses absolute
                // photometry. For example, articleNodeId -1 with absolute photometry returns
                // NotExecuted at once, while articleNodeId -1 with relative photometry goes on to
                // build rows.
                return doWriteResult;
            }

            // Covers the connection check, building and writing. Any exception not caught by the
            // per-pair or per-entry handlers below ends here and turns the result into Error. That
            // includes an exception while enumerating infosToUse or while reading
            // lamp.LampData.IsHidden in the loop header.
            try
            {
                // Any connection state other than Open (closed, connecting, broken and so on)
                // returns NotExecuted. In that case no entries are built and nothing is added to
                // the error list.
                if (_oleDatabaseAccess.State != ConnectionState.Open)
                {
                    return doWriteResult;
                }

                // The same id goes into every row and every error record for this lamp. Example:
                // articleNodeId 17 and lamp.ID 42 give 42 in a Stripped table and 17 in any other
                // table type.
                Int32 idToInsert = _searchTableType == SearchTableType.Stripped ? lamp.ID : articleNodeId;
                // Set to true only by the outer default branch. Together with available it decides
                // whether a pair is logged as unimplemented after the switch.
                Boolean writeByLanguages;
                // Stays true unless a default branch clears it. Cases that find no data, such as a
                // missing picture, leave it true and so are not logged.
                Boolean available;

                // Shared scratch value for all cases. Each case assigns it before use, either once
                // before its language loop or once per language.
                Object insertObject;

                // Rows are collected first and inserted only after every pair has been handled. If
                // a pair throws part way, the rows it already appended stay in this list and are
                // still written.
                List<SearchTableEntry> searchTableEntries = new List<SearchTableEntry>();

                // The order of infosToUse sets the order in which rows are appended, and therefore
                // the order of the inserts.
                foreach (KeyValuePair<ProductParts, SearchCategories> partCatPair in infosToUse)
                {
                    //Do not search in hidden lamps by default , only in special absolute photometry searchtable
                    if (lamp.LampData.IsHidden && _searchTableType == SearchTableType.Stripped)
                    {
                        // For a hidden lamp in a Stripped table every pair is skipped. The list
                        // stays empty and the unimplemented-combination logging is bypassed, yet
                        // the method still reports Success at the end.
                        continue;
                    }

                    // Both flags are reset for each pair so that one pair's outcome does not leak
                    // into the next pair's logging decision.
                    writeByLanguages = false;
                    available = true;

                    // Per-pair guard: an exception in one category is recorded and the loop moves
                    // on to the next pair instead of abandoning the lamp.
                    try
                    {
                        // Lamp and Group1 to Group10 are handled. Any other part falls to the
                        // default branch at the end.
                        switch (partCatPair.Key)
                        {
                            // Luminaire-level categories. Each inner case reads one value and
                            // usually emits one row per language id.
                            case ProductParts.Lamp:

                                #region "Luminaire"

                                //Do not write name and number for special nag searchtables (if there is the category all luminaire stuff is to included and it is the all category; if there is a varying category only the lamp table is created here hence no check is needed
                                if (partCatPair.Value != category && category != SearchCategories.All)
                                {
                                    // Filters only Lamp-part pairs; group pairs are never filtered
                                    // here. Example: with category Flux, the pair (Lamp, Name) is
                                    // skipped and (Lamp, Flux) is kept; with category All, every
                                    // Lamp pair passes. The continue also skips the unimplemented
                                    // logging.
                                    continue;
                                }

                                // Each category picks its value source. Language-dependent ones
                                // call a per-language getter inside the loop, while
                                // language-independent ones read the value once and repeat it in
                                // every language row.
                                switch (partCatPair.Value)
                                {
                                    // The name is fetched per language, so three language ids give
                                    // three rows that can hold three different names.
                                    case SearchCategories.Name:

                                        foreach (Int32 langId in langIds)
                                        {
                                            insertObject = lamp.GetName(langId);

                                            // idToInsert goes into the articleNodeId slot and
                                            // lamp.ID goes separately into lampId, so in a
                                            // Stripped table both columns hold the lamp id.
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Same pattern as Name: lamp.GetNumber is called once per
                                    // language id, giving one row each.
                                    case SearchCategories.Number:

                                        foreach (Int32 langId in langIds)
                                        {
                                            insertObject = lamp.GetNumber(langId);

                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Same pattern as Name: lamp.GetDescription is called once per
                                    // language id.
                                    case SearchCategories.Description:
                                        foreach (Int32 langId in langIds)
                                        {
                                            insertObject = lamp.GetDescription(langId);

                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Stores the id of the structural description info rather than
                                    // its text. Unlike the info text cases below, it does not test
                                    // DialDefined and reads the items as Information.
                                    case SearchCategories.StructuralDescription:

                                        foreach (Information langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.StructuralDescription)
                                            {
                                                //Technically this is language dependent but uses ids so put this out of the foreach with the language ids
                                                insertObject = langDepInfo.ID;

                                                // The id is the same in every language row; only the
                                                // language id differs between them.
                                                foreach (Int32 langId in langIds)
                                                {
                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                // This break leaves only the scan over LangDepInfos,
                                                // so just the first matching info is used. The
                                                // switch itself is left by the break two lines
                                                // further down.
                                                break;
                                            }
                                        }

                                        break;

                                    // Math.Round without digits rounds to a whole number using the
                                    // default to-even midpoint rule. Example: 1234.5 gives 1234
                                    // and 1235.5 gives 1236. One value is reused for all
                                    // languages.
                                    case SearchCategories.Flux:
                                        //No need to select variable language version, since all are language dependent
                                        insertObject = Math.Round(lamp.LampData.Flux);

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Rounded to two decimals. For absolute photometry the value
                                    // comes from GetEquipmentTotalLoad using structDba; otherwise
                                    // LampData.Power is used. Example: a relative lamp with Power
                                    // 58.456 stores 58.46.
                                    case SearchCategories.Power:
                                        //No need to select variable language version, since all are language dependent
                                        insertObject = Math.Round(lamp.LampData.IsAbsolutePhotometry ? GetEquipmentTotalLoad(lamp, structDba) : lamp.LampData.Power, 2);

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The design category is looked up once per pair from
                                    // lamp.LampTypeID. If the lookup gives null, dc.GetName throws
                                    // inside the per-pair try, so the error is recorded and this
                                    // category gets no rows.
                                    case SearchCategories.DesignNumber:

                                        //For the moment assume that there are lamps with design numbers and without
                                        //In this case the design number of the 'None -' entry with the end-lamps design category id is inserted
                                        DesignCategory dc = structDba.GetDesignCategory(lamp.LampTypeID, 0, false);

                                        foreach (Int32 langId in langIds)
                                        {
                                            //Especially this gives language independent information but in another language, so we have to set all language versions
                                            insertObject = dc.GetName(langId);

                                            // This constructor overload also carries a category id
                                            // from dc.DxID and passes selConAdress as null; the
                                            // other arguments follow the common pattern.
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject.ToString(),
                                                    selConAdress: null, lampCatID: dc.DxID, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The ILCOS value is read once and repeated unchanged for
                                    // every language id.
                                    case SearchCategories.Cosi:

                                        insertObject = lamp.LampData.ILCOS;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject,
                                                    lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The Zvei value is read once and repeated unchanged for every
                                    // language id.
                                    case SearchCategories.Zvei:

                                        insertObject = lamp.LampData.Zvei;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The manufacturer value is read once and repeated for every
                                    // language id, the same as the other single-value fields.
                                    case SearchCategories.Mn:

                                        insertObject = lamp.LampData.Manufacturer;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Efficacy is stored as read, without rounding, unlike Flux
                                    // and Power above.
                                    case SearchCategories.Efficacy:

                                        insertObject = lamp.LampData.Efficacy;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The energy label is read once and copied into one row per
                                    // language.
                                    case SearchCategories.EnergyLabel:

                                        insertObject = lamp.LampData.EnergyLabel;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The socket type is read once and copied into one row per
                                    // language.
                                    case SearchCategories.Socket:

                                        insertObject = lamp.LampData.SocketType;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The colour is fetched per language through GetLampColor. In
                                    // contrast, Cct below stores a single language-independent
                                    // value.
                                    case SearchCategories.Color:
                                        foreach (Int32 langId in langIds)
                                        {
                                            insertObject = lamp.GetLampColor(langId);

                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The colour temperature is read once and repeated in every
                                    // language row.
                                    case SearchCategories.Cct:

                                        insertObject = lamp.LampData.ColorTemperature;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The colour index is read once and repeated in every language
                                    // row.
                                    case SearchCategories.Cri:

                                        insertObject = lamp.LampData.ColorIndex;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The beam angle is read once and repeated in every language
                                    // row.
                                    case SearchCategories.BeamAngle:

                                        insertObject = lamp.LampData.BeamAngle;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The utility frequency is read once and repeated in every
                                    // language row.
                                    case SearchCategories.UtilityFrequency:

                                        insertObject = lamp.LampData.UtilityFrequency;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The integrated ballast value is read once and repeated in
                                    // every language row.
                                    case SearchCategories.IntegratedBallast:

                                        insertObject = lamp.LampData.IntegratedBallast;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The required ballast value is read once and repeated in
                                    // every language row.
                                    case SearchCategories.RequiredBallast:

                                        insertObject = lamp.LampData.RequiredBallast;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Stores the picture's id. When lamp.Picture is null no rows
                                    // are made, but available stays true, so the pair is not
                                    // logged as unimplemented.
                                    case SearchCategories.UrlOutlookPicture:

                                        if (lamp.Picture != null)
                                        {
                                            insertObject = lamp.Picture.ID;

                                            foreach (Int32 langId in langIds)
                                            {
                                                SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                        articleNodeId: idToInsert, languageId: langId,
                                                        productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                        value: insertObject, lampId: lamp.ID);

                                                searchTableEntries.Add(searchTableEntry);
                                            }

                                        }

                                        break;

                                    // Uses the same lamp.Picture.ID as UrlOutlookPicture, so when
                                    // a picture exists both categories store an identical value.
                                    case SearchCategories.Url3d:

                                        if (lamp.Picture != null)
                                        {
                                            insertObject = lamp.Picture.ID;

                                            foreach (Int32 langId in langIds)
                                            {
                                                SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                        articleNodeId: idToInsert, languageId: langId,
                                                        productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                        value: insertObject, lampId: lamp.ID);

                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }

                                        break;

                                    // Stores the photometry file id. A lamp without a photometry
                                    // file gets no rows for this category and no error.
                                    case SearchCategories.UrlLvkDownload:

                                        if (lamp.PhotometryFile != null)
                                        {
                                            insertObject = lamp.PhotometryFile.ID;

                                            foreach (Int32 langId in langIds)
                                            {
                                                SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                        articleNodeId: idToInsert, languageId: langId,
                                                        productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                        value: insertObject, lampId: lamp.ID);

                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }

                                        break;

                                    // The length is read once and repeated in every language row.
                                    case SearchCategories.Length:
                                        insertObject = lamp.LampData.Length;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }
                                        break;

                                    // The width is read once and repeated in every language row.
                                    case SearchCategories.Width:
                                        insertObject = lamp.LampData.Width;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }
                                        break;

                                    // The height is read once and repeated in every language row.
                                    case SearchCategories.Height:
                                        insertObject = lamp.LampData.Height;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The lifetime is read once and repeated in every language
                                    // row.
                                    case SearchCategories.LifeTime:
                                        insertObject = lamp.LampData.LifeTime;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // The voltage is read once and repeated in every language row.
                                    case SearchCategories.Voltage:
                                        insertObject = lamp.LampData.Voltage;

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    // Looks for the first language-dependent info of type Ldt1_1
                                    // with DialDefined equal to 1, then writes its content once
                                    // per language. Infos that fail either test are ignored, and
                                    // if none match, no rows are made.
                                    case SearchCategories.Infotext1:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt1_1
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    // Content is read per language, so each row can hold
                                                    // a different translation of the same info.
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                // Stops the info scan after the first match. A
                                                // second Ldt1_1 info with DialDefined 1 would never
                                                // be written.
                                                break;
                                            }
                                        }
                                        break;

                                    // Infotext10 to Infotext16 map in order to Ldt2_1 to Ldt2_7,
                                    // using the same first-match, per-language pattern as
                                    // Infotext1.
                                    case SearchCategories.Infotext10:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_1
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt2_2; only the first matching info with
                                    // DialDefined 1 is written.
                                    case SearchCategories.Infotext11:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_2
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt2_3, same first-match pattern.
                                    case SearchCategories.Infotext12:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_3
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt2_4, same first-match pattern.
                                    case SearchCategories.Infotext13:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_4
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt2_5, same first-match pattern.
                                    case SearchCategories.Infotext14:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_5
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt2_6, same first-match pattern.
                                    case SearchCategories.Infotext15:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_6
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt2_7, the last of the Ldt2 group handled here.
                                    case SearchCategories.Infotext16:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt2_7
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Infotext17 to Infotext21 map in order to Ldt3_1 to Ldt3_5,
                                    // using the same first-match pattern.
                                    case SearchCategories.Infotext17:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt3_1
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt3_2, same first-match pattern.
                                    case SearchCategories.Infotext18:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt3_2
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt3_3, same first-match pattern.
                                    case SearchCategories.Infotext19:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt3_3
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt3_4, same first-match pattern.
                                    case SearchCategories.Infotext20:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt3_4
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt3_5, the last Ldt3 type handled here.
                                    case SearchCategories.Infotext21:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt3_5
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // The seven categories from CwInfotextSimple to
                                    // BbInfotextSimple map in order to Ldt4_1 to Ldt4_7, using the
                                    // same first-match pattern.
                                    case SearchCategories.CwInfotextSimple:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_1
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt4_2, same first-match pattern.
                                    case SearchCategories.CwInfotextFull:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_2
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }

                                        break;

                                    // Maps to Ldt4_3, same first-match pattern.
                                    case SearchCategories.WwInfotextSimple:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_3
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }
                                        break;

                                    // Maps to Ldt4_4, same first-match pattern.
                                    case SearchCategories.WwInfotextFull:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_4
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }
                                        break;

                                    // Maps to Ldt4_5, same first-match pattern.
                                    case SearchCategories.NwInfotextSimple:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_5
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }
                                        break;

                                    // Maps to Ldt4_6, same first-match pattern.
                                    case SearchCategories.NwInfotextFull:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_6
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }
                                        break;

                                    // Maps to Ldt4_7, the last Ldt4 type handled here.
                                    case SearchCategories.BbInfotextSimple:

                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            if (langDepInfo.InformationTypeID == (Int32)StructureEnums.InformationType.Ldt4_7
                                                && langDepInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    insertObject = langDepInfo.GetContent(langId);

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            articleNodeId: idToInsert, languageId: langId,
                                                            productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                            value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                                break;
                                            }
                                        }
                                        break;

                                    //>> Search also for items in additional languages

                                    case SearchCategories.AddInfotext1:

                                        // Unlike the fixed info text cases, this scan has no
                                        // break. Every qualifying info is written, so one
                                        // AddInfotext1 pair can produce rows for several text
                                        // numbers.
                                        foreach (LanguageDependentInformation langDepInfo in lamp.LangDepInfos)
                                        {
                                            // Contains and Replace below are case-sensitive
                                            // ordinal string operations, so a type name with a
                                            // capital T does not match.
                                            if (langDepInfo.DialDefined == 1 && langDepInfo.TypeName.Contains("text"))
                                            {
                                                // Every occurrence of "text" is removed and the rest
                                                // is parsed as a number. Example: "text23" becomes
                                                // 23. If the rest is not numeric, Convert.ToInt32
                                                // throws FormatException, the per-pair catch records
                                                // it, and later infos are not scanned; rows already
                                                // appended stay in the list.
                                                Int32 textTypeNumber = Convert.ToInt32(langDepInfo.TypeName.Replace("text", String.Empty));
                                                // Only numbers above 20 count. Example: "text20" is
                                                // skipped and "text21" is written.
                                                if (textTypeNumber > 20)
                                                {
                                                    foreach (Int32 langId in langIds)
                                                    {
                                                        insertObject = langDepInfo.GetContent(langId, true);
                                                        // The row's category is this built string instead of
                                                        // the enum value. Example: number 23 gives
                                                        // "AdditionalText23".
                                                        String typeName = String.Format("AdditionalText{0}", textTypeNumber);

                                                        // This positional overload takes the string category
                                                        // in place of a SearchCategories value; the other
                                                        // arguments follow the usual id, language, part and
                                                        // lamp order.
                                                        SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                            idToInsert, langId,
                                                            partCatPair.Key, typeName,
                                                            insertObject, lamp.ID);

                                                        searchTableEntries.Add(searchTableEntry);
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                    //Picture keys need special handling in language dependent file table, hence takes different route

                                    case SearchCategories.PictureKey1:

                                        // Every picture and PDF key category follows the same
                                        // pattern: make a row per language starting with value -1,
                                        // then let AddLampAdditionalFileIdToEntry decide whether
                                        // it is kept.
                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            // Both lamp and the entry are passed by ref, so the
                                            // helper can change or replace them. The row is added
                                            // only when the helper returns true, so languages it
                                            // rejects get no row and no error.
                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic1", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling as PictureKey1 with the key "Pic2".
                                    case SearchCategories.PictureKey2:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic2", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic3".
                                    case SearchCategories.PictureKey3:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic3", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;
                                    // Same handling with the key "Pic4".
                                    case SearchCategories.PictureKey4:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic4", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic5".
                                    case SearchCategories.PictureKey5:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic5", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic6".
                                    case SearchCategories.PictureKey6:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic6", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic7".
                                    case SearchCategories.PictureKey7:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic7", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic8".
                                    case SearchCategories.PictureKey8:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic8", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic9".
                                    case SearchCategories.PictureKey9:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic9", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "Pic10", the last picture key.
                                    case SearchCategories.PictureKey10:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic10", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;
                                    // PDF attachments use the same helper as the picture keys,
                                    // with the keys "PDF1" to "PDF10".
                                    case SearchCategories.PdfFile1:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF1", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF2".
                                    case SearchCategories.PdfFile2:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF2", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF3".
                                    case SearchCategories.PdfFile3:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF3", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF4".
                                    case SearchCategories.PdfFile4:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF4", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF5".
                                    case SearchCategories.PdfFile5:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF5", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF6".
                                    case SearchCategories.PdfFile6:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF6", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF7".
                                    case SearchCategories.PdfFile7:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF7", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF8".
                                    case SearchCategories.PdfFile8:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF8", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF9".
                                    case SearchCategories.PdfFile9:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF9", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    // Same handling with the key "PDF10", the last PDF key.
                                    case SearchCategories.PdfFile10:

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: -1, lampId: lamp.ID);

                                            if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF10", ref searchTableEntry))
                                            {
                                                searchTableEntries.Add(searchTableEntry);
                                            }
                                        }
                                        break;

                                    case SearchCategories.EanGtin:
                                        // EAN/GTIN
                                        insertObject = lamp.EanGtin;

                                        // The EAN/GTIN value is read once from the lamp itself,
                                        // not from LampData, and repeated in every language row.
                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    case SearchCategories.IsAbsolutePhotometry:

                                        // The flag is stored as a number: 1.0 for absolute
                                        // photometry and 0.0 otherwise.
                                        insertObject = Convert.ToDouble(lamp.LampData.IsAbsolutePhotometry ? 1 : 0);

                                        foreach (Int32 langId in langIds)
                                        {
                                            SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                    articleNodeId: idToInsert, languageId: langId,
                                                    productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                    value: insertObject, lampId: lamp.ID);

                                            searchTableEntries.Add(searchTableEntry);
                                        }

                                        break;

                                    case SearchCategories.PhotometricCode:
                                        // Scans lamp.Infos rather than LangDepInfos, and there is
                                        // no break, so every matching info is written. Example:
                                        // two photometric code infos with DialDefined 1 and three
                                        // languages give six rows.
                                        foreach (Information currInfo in lamp.Infos)
                                        {
                                            if (currInfo.InformationTypeID == (Int32)StructureEnums.InformationType.PhotometricCode && currInfo.DialDefined == 1)
                                            {
                                                foreach (Int32 langId in langIds)
                                                {
                                                    // Content is not read per language, so every
                                                    // language row of one info holds the same code.
                                                    insertObject = currInfo.Content;

                                                    SearchTableEntry searchTableEntry = new SearchTableEntry(
                                                        articleNodeId: idToInsert, languageId: langId,
                                                        productPart: partCatPair.Key, searchCategory: partCatPair.Value,
                                                        value: insertObject, lampId: lamp.ID);

                                                    searchTableEntries.Add(searchTableEntry);
                                                }
                                            }
                                        }
                                        break;

                                    default:

                                        // A Lamp-part category with no case clears available while
                                        // writeByLanguages stays false, so the pair is recorded as
                                        // unimplemented after the switch.
                                        available = false;
                                        break;
                                }

                                // Leaves the outer part switch once the category switch has
                                // finished.
                                break;

                                #endregion "Luminaire"

                            // All ten group parts share one path. Which group is meant is resolved
                            // from the part value by GetGroupIndex.
                            case ProductParts.Group1:
                            case ProductParts.Group2:
                            case ProductParts.Group3:
                            case ProductParts.Group4:
                            case ProductParts.Group5:
                            case ProductParts.Group6:
                            case ProductParts.Group7:
                            case ProductParts.Group8:
                            case ProductParts.Group9:
                            case ProductParts.Group10:

                                // GetGroupIndex can yield several indices, and each group is
                                // handled in turn. An index outside lamp.Groups throws, the
                                // per-pair catch records it, and groups not yet handled are
                                // skipped.
                                foreach (Int32 groupIndex in GetGroupIndex(lamp, partCatPair.Key))
                                {
                                    Group group = lamp.Groups[groupIndex];

                                    // Category filtering and value extraction for groups happen
                                    // inside AddGroupEntry, which appends to the shared list.
                                    // available stays true, so group pairs are never logged as
                                    // unimplemented.
                                    AddGroupEntry(group, partCatPair.Key, partCatPair.Value, langIds, idToInsert, ref searchTableEntries);
                                }
                                break;

                            default:

                                // Setting both flags makes the logging test below false, so an
                                // unknown product part produces no rows and is not recorded in
                                // _unimplementedCombinations.
                                writeByLanguages = true;
                                available = false;
                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        // The -1 sits where the write loop passes an entry's language id, because
                        // a pair-level failure is not tied to one language. GetName(0) supplies
                        // the lamp name for the record. If that call throws, the exception reaches
                        // the outer catch.
                        AddErrorToList(new EntryError(idToInsert, -1, partCatPair.Value, partCatPair.Key, exc, exc.Message, lamp.GetName(0)));
                    }

                    //Log all provided but unused combinations once
                    if (!writeByLanguages && !available)
                    {
                        // The Contains check keeps each pair recorded once, even across many
                        // lamps, because the collection is a shared field rather than a local.
                        if (!_unimplementedCombinations.Contains(partCatPair))
                        {
                            _unimplementedCombinations.Add(partCatPair);
                        }
                    }
                }

                //Write any generated SearchTableEntry's
                foreach (SearchTableEntry ste in searchTableEntries)
                {
                    // Each insert has its own guard, so one failed row does not stop the remaining
                    // rows from being written.
                    try
                    {
                        // Entries that report IsNullOrEmpty are dropped quietly: no insert and no
                        // error record.
                        if (!ste.IsNullOrEmpty)
                        {
                            // Each entry becomes the parameter set for the same
                            // InsertSearchTableEntry command, one database call per row.
                            _oleDatabaseAccess.ExecuteDBNonQuery(SqlCommands.InsertSearchTableEntry,
                                ste.ToParamCollection(), false);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Unlike a pair-level error, this record carries the failing entry's own
                        // language, category and part.
                        AddErrorToList(new EntryError(idToInsert, ste.LangId, ste.Category, ste.Part  , exc, exc.Message, lamp.GetName(0)));
                    }
                }

                // At this point doWriteResult still holds NotExecuted, so the condition holds and
                // the method reports Success even when entries failed or no rows were built.
                // Individual failures are visible only through the error list.
                if (!nagMode || doWriteResult != NonQueryResult.WriteNagError)
                {
                    doWriteResult = NonQueryResult.Success;
                }

            }
            catch
            {
                // The exception is discarded and only Error is returned. Rows already inserted
                // before the failure stay in the table.
                doWriteResult = NonQueryResult.Error;
            }

            // The result is one of NotExecuted, Success or Error, depending on which path was
            // taken above.
            return doWriteResult;
        }

        #endregion "Write Nag Search Table Entries"
    }
}
