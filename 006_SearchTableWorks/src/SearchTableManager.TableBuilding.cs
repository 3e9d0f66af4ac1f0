/*
 * Builds a per-language search table in an OLE DB database on a background worker, then stores
 * that table as zipped XML beside the database and loads it back. m_BW_DoWork checks the chosen
 * languages first. It then writes database, article or lamp entries through the shared
 * _oleDatabaseAccess connection, and afterwards sets the database status and zips an XML copy for
 * each language. The table and index helpers open that connection only when it is closed and close
 * only what they opened, so they can call each other inside an outer open connection.
 * m_BW_RunWorkerCompleted either starts the second build, when both tables are requested, or
 * reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Dial.Data.OleDatabases;
using Dial.Infrastructure.Logging;
using MyProfiler;
using SearchTableWorksEnums;
using Structure;
using StructureEnums;
using ZipDeCompressor;

namespace SearchTableWorks
{
    public partial class SearchTableManager : IDisposable
    {
        #region PUBLIC METHODS

        /// <summary>
        /// Writes the loaded table's schema and data to two temp files, packs them into a
        /// per-language zip in the database directory and returns whether that succeeded. If the
        /// language differs from LangId or nothing is loaded, it falls back to PreFilterDbTable.
        /// </summary>
        public bool WriteLanguageDependendXmlTable(int lcid, bool overrideExistent)
        {
            var result = false;

            // Only the table already in memory for the loaded language can be written straight
            // away; any other lcid goes through the else branch.
            if ((lcid == LangId) && (_table != null))
            {
                var path = string.Empty;
                var xmlPath = string.Empty;

                try
                {
                    // The table name is taken from the lcid, so each language's XML carries its
                    // own table name.
                    _table.TableName = string.Format(_searchTableName, lcid);

                    path = Path.Combine(Path.GetTempPath(), string.Format(_xmlSchemaFileName, lcid));
                    // The schema is written separately from the data so that
                    // ReadLanguageDependendXmlTable can restore the column definitions before it
                    // loads the rows.
                    _table.WriteXmlSchema(path);

                    xmlPath = Path.Combine(Path.GetTempPath(), string.Format(_xmlTableFileName, lcid));
                    _table.WriteXml(xmlPath);

                    // The zip sits next to the database file (DbPath), which is the directory
                    // where ReadLanguageDependendXmlTable unpacks it.
                    var zipFilePath = Path.Combine(Path.GetDirectoryName(DbPath), string.Format(_zipFileName, lcid));

                    // With overrideExistent false and a zip already present, nothing is packed and
                    // the result stays false even though the temp files were written.
                    if (overrideExistent || !System.IO.File.Exists(zipFilePath))
                    {
                        result = DeCompressor.CompressToFile(
                            zipFilePath,
                            new List<string> {path, xmlPath});
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while writing or packing is logged and reported as false, not
                    // rethrown.
                    _logger.Error(ex);
                    result = false;
                }
                finally
                {
                    // The temp files are deleted on success and on failure alike; only the zip is
                    // kept.
                    System.IO.File.Delete(path);
                    System.IO.File.Delete(xmlPath);
                }
            }
            else
            {
                // True unless PreFilterDbTable reports ERROR; an overwrite asked for reaches its zip.
                result = PreFilterDbTable(lcid, overrideExistent) != QueryResult.ERROR;
            }

            return result;
        }

        /// <summary>
        /// Loads a language's table from its zip: it unpacks into the database directory, then
        /// reads the schema and the data into a fresh _table. It returns true only when both XML
        /// files were found and read.
        /// </summary>
        public bool ReadLanguageDependendXmlTable(int lcid)
        {
            var result = false;

            // _table is replaced before anything is checked, so a missing zip or file leaves an
            // empty table in place of the previous one.
            _table = new DataTable();

            var directory = Path.GetDirectoryName(DbPath);

            List<string> addedFiles;
            // A missing or unreadable zip makes the method return false without touching any file.
            if (DeCompressor.DecompressToDirectory(
                Path.Combine(directory, string.Format(_zipFileName, lcid)), directory,
                out addedFiles))
            {
                var fileNameXmlSchema = Path.Combine(directory, string.Format(_xmlSchemaFileName, lcid));

                if (System.IO.File.Exists(fileNameXmlSchema))
                {
                    try
                    {
                        // The schema must be read first; DataTable.ReadXml needs column
                        // definitions before it can load rows.
                        _table.ReadXmlSchema(fileNameXmlSchema);

                        var fileNamexml = Path.Combine(directory, string.Format(_xmlTableFileName, lcid));

                        if (System.IO.File.Exists(fileNamexml))
                        {
                            // The unpacked files are deleted only after a complete read; on a
                            // failed read they stay in the database directory.
                            _table.ReadXml(fileNamexml);

                            //alles ok
                            System.IO.File.Delete(fileNameXmlSchema);
                            System.IO.File.Delete(fileNamexml);
                            result = true;
                        }
                    }
                    catch
                    {
                        // Errors from reading the schema or the data are swallowed and turn into a
                        // false result, with nothing logged.
                        result = false;
                    }
                }
            }

            return result;
        }

        #endregion //PUBLIC METHODS

        #region PRIVATE METHODS

        /// <summary>
        /// Builds a DataTable filter expression and a matching sort order for one entry, choosing
        /// the compared column from the runtime type of entry.Value. Example: part X, category Y
        /// and the string value O'Neil give the filter "ProductPart = 'X' AND Category = 'Y' AND
        /// Value = 'O''Neil'" with the sort "Value ASC".
        /// </summary>
        private static void CreateSearchSortString(SearchTableEntry entry, out string searchString, out string sortString)
        {
            var sortType = string.Empty;
            var sb = new StringBuilder();

            sb.Append("ProductPart = '");
            sb.Append(entry.Part);
            sb.Append("' ");
            sb.Append("AND ");
            sb.Append("Category = '");
            sb.Append(entry.Category);
            sb.Append("' ");
            sb.Append("AND ");
            // The switch compares full type names; a null Value throws at GetType before any case
            // is tried.
            switch (entry.Value.GetType().ToString())
            {
                case "System.Double" :
                    sb.Append("NumericValue = ");
                    // The "R" format under the invariant culture writes a dot as the decimal sign
                    // and enough digits to round-trip, so 0.1 becomes "0.1" whatever the thread
                    // culture is.
                    sb.Append(((double)entry.Value).ToString("R", CultureInfo.InvariantCulture));
                    sortType = "NumericValue ASC";
                    break;
                case "System.String":
                    sb.Append("Value = '");
                    // Single quotes are doubled so that a quote inside the value does not end the
                    // string literal in the filter.
                    sb.Append(entry.Value.ToString().Replace("'", "''"));
                    sb.Append("'");
                    sortType = "Value ASC";
                    break;
                case "System.Int32" :
                    sb.Append("Id = ");
                    sb.Append(entry.Value.ToString());
                    sortType = "Id ASC";
                    break;
            }

            // For any other value type no case matches, so the filter ends with "AND " and the
            // sort string stays empty.
            searchString = sb.ToString();
            sortString = sortType;
        }

        /// <summary>
        /// Creates the search table and then its ArticleNodeId index. The index is only built when
        /// the table was actually created (OK); NotExecuted and ERROR from CreateTable are returned
        /// unchanged.
        /// </summary>
        private NonQueryResult CreateSearchTableStructure(bool overwrite)
        {
            var executed = this.CreateTable(_searchTableDbName, this._searchTableFields, overwrite);

            return executed == NonQueryResult.OK ? this.CreateIndex(_searchTableDbName, "ArticleNodeId") : executed;
        }

        /// <summary>
        /// Creates an index named IDX on one column. It returns NotExecuted when the table is
        /// missing or when the statement fails and is rolled back, and ERROR only when opening the
        /// connection or the existence check throws.
        /// </summary>
        private NonQueryResult CreateIndex(string tableName, string columnName)
        {
            // Remembering whether the connection was open lets the finally block close only a
            // connection this method opened itself, so callers that already hold it open keep it
            // open.
            var wasAlreadyOpen = _oleDatabaseAccess.State == ConnectionState.Open;

            var returnValue = NonQueryResult.NotExecuted;

            try
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.OpenDBConnection();
                }

                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    // ReSharper disable once InvertIf
                    if (this.DoesTableExist(tableName))
                    {
                        // The DDL runs in its own transaction, which is rolled back if the
                        // statement throws.
                        _oleDatabaseAccess.BeginTransaction();
                        try
                        {

                            // The index name is fixed, so a second call on the same table makes
                            // the statement fail and yields NotExecuted.
                            _oleDatabaseAccess.ExecuteDBNonQuery(
                                "CREATE INDEX IDX ON " + tableName + " (" + columnName + ")", null, true);


                            _oleDatabaseAccess.EndTransaction();
                            returnValue = NonQueryResult.OK;
                        }
                        catch
                        {
                            _oleDatabaseAccess.RollBackTransaction();
                            returnValue = NonQueryResult.NotExecuted;
                        }
                    }
                }
            }
            catch
            {
                returnValue = NonQueryResult.ERROR;
            }
            finally
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds and runs a CREATE TABLE statement from name/type pairs. Example: fields
        /// (ArticleNodeId, INTEGER) and (Value, TEXT) give "CREATE TABLE T ( [ArticleNodeId]
        /// INTEGER, [Value] TEXT );". It throws on null fields; otherwise it returns OK,
        /// NotExecuted when the table exists and no override is asked for, or ERROR.
        /// </summary>
        private NonQueryResult CreateTable(string tableName, IList<KeyValuePair<string, string>> fields, bool overrideExistent)
        {
            if (fields == null)
            {
                throw new ArgumentNullException("fields");
            }

            var wasAlreadyOpen = _oleDatabaseAccess.State == ConnectionState.Open;

            var returnValue = NonQueryResult.NotExecuted;

            try
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.OpenDBConnection();
                }

                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    if (overrideExistent)
                    {
                        returnValue = this.DropTable(tableName);
                    }

                    // With override on, a missing table gives NotExecuted from DropTable and a
                    // dropped one gives OK, and both go on to create; only a failed drop stops it.
                    // Without override, the table is created only when it does not yet exist.
                    if ((overrideExistent && (returnValue != NonQueryResult.ERROR)) || (!overrideExistent && !this.DoesTableExist(tableName)))
                    {
                        _oleDatabaseAccess.BeginTransaction();
                        try
                        {

                            var query = new StringBuilder();

                            query.Append("CREATE TABLE ");
                            query.Append(tableName);
                            query.Append(" ( ");

                            var fieldCount = fields.Count;

                            for (var i = 0; i < fieldCount; i++)
                            {
                                // A plain key is wrapped in square brackets so that column names
                                // holding spaces or reserved words stay valid in the statement.
                                if (!fields[i].Key.Trim().StartsWith("["))
                                {
                                    query.Append("[");
                                }
                                query.Append(fields[i].Key);
                                if (!fields[i].Key.Trim().EndsWith("] "))
                                {
                                    query.Append("] ");
                                }
                                query.Append(fields[i].Value);
                                // A comma follows every field but the last, so one field gives "(
                                // [A] TYPE );" with no separator at all.
                                if (i < (fieldCount - 1))
                                {
                                    query.Append(", ");
                                }
                            }

                            query.Append(" );");

                            _oleDatabaseAccess.ExecuteDBNonQuery(query.ToString(), null, true);


                            _oleDatabaseAccess.EndTransaction();
                            returnValue = NonQueryResult.OK;
                        }
                        catch
                        {
                            _oleDatabaseAccess.RollBackTransaction();
                            // A failed CREATE is rolled back and reported as ERROR, unlike
                            // CreateIndex, which reports NotExecuted in that case.
                            returnValue = NonQueryResult.ERROR;
                        }
                    }
                }
            }
            catch
            {
                returnValue = NonQueryResult.ERROR;
            }
            finally
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            return returnValue;
        }

        // ReSharper disable once UnusedMethodReturnValue.Local
        private NonQueryResult DeleteEntries(IEnumerable<int> articleIds)
        {
            // Removes the search-table rows of each given article id by running the parameterised
            // delete once per id. It throws on a null sequence; an empty sequence commits an empty
            // transaction and returns OK.
            if (articleIds == null)
            {
                throw new ArgumentNullException("articleIds");
            }

            var wasAlreadyOpen = _oleDatabaseAccess.State == ConnectionState.Open;

            var returnValue = NonQueryResult.NotExecuted;

            try
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.OpenDBConnection();
                }

                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    var param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

                    // One parameter object is reused and only its value changes on each pass, so
                    // the same command runs with ArtID set to each id in turn.
                    param.Add(new OleDatabaseCommandParameter("ArtID:", OleDbType.Integer, 0));

                    // All deletes share one transaction: if any of them throws, the catch rolls
                    // back every delete made so far and returns ERROR.
                    _oleDatabaseAccess.BeginTransaction();

                    foreach (var id in articleIds)
                    {
                        param["ArtID:"].Value = id;
                        _oleDatabaseAccess.ExecuteDBNonQuery(SqlCommands.DeleteSearchTableEntries, param, true);
                    }

                    _oleDatabaseAccess.EndTransaction();
                    returnValue = NonQueryResult.OK;
                }
            }
            catch
            {
                _oleDatabaseAccess.RollBackTransaction();
                returnValue = NonQueryResult.ERROR;
            }
            finally
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Drops a table if it exists. It returns OK when the table was dropped, NotExecuted when
        /// no such table was found and ERROR when the drop or the connection failed; CreateTable
        /// relies on this three-way result.
        /// </summary>
        private NonQueryResult DropTable(string tableName)
        {
            var wasAlreadyOpen = _oleDatabaseAccess.State == ConnectionState.Open;

            var returnValue = NonQueryResult.NotExecuted;

            try
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.OpenDBConnection();
                }

                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    if (this.DoesTableExist(tableName))
                    {
                        try
                        {
                            _oleDatabaseAccess.BeginTransaction();

                            _oleDatabaseAccess.ExecuteDBNonQuery("DROP TABLE " + tableName, null, true);


                            _oleDatabaseAccess.EndTransaction();
                            returnValue = NonQueryResult.OK;
                        }
                        catch
                        {
                            _oleDatabaseAccess.RollBackTransaction();
                            returnValue = NonQueryResult.ERROR;
                        }
                    }
                }
            }
            catch
            {
                returnValue = NonQueryResult.ERROR;
            }
            finally
            {
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Collects the ArticleNodeID of every luminaire whose status is not Archived, using a
        /// separate structure connection on _databasePath. It returns OK with the ids, NoResult
        /// with an empty list when no table comes back, or ERROR, in which case the list may be
        /// partly filled.
        /// </summary>
        private QueryResult GetArticleNodeIdListForTableBuilding(out List<int> idList)
        {
            var returnValue = QueryResult.NoResult;
            idList = new List<int>();
            var structdDba = new DBA(_databasePath);
            // The new DBA is registered as the structure cache before it is opened and before the
            // query runs.
            StructureCacheSettings.SetDbaCache(structdDba);

            try
            {
                structdDba.OpenDBConnection();

                var dt = structdDba.GetLuminaireTableWithoutStatus(ArticleStatus.Archived, up:true);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        idList.Add(Convert.ToInt32(dr["ArticleNodeID"]));
                    }

                    returnValue = QueryResult.OK;
                }
            }
            catch
            {
                returnValue = QueryResult.ERROR;
            }
            finally
            {
                // The structure connection is closed in every case, including after an exception.
                structdDba.CloseDBConnection();
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a lamp product part to its node subtype and returns the positions of all lamp
        /// groups with that subtype. Example: groups with subtypes LampEAN, LampOption, LampEAN and
        /// the part LampEANCode give [0, 2].
        /// </summary>
        private static List<int> GetGroupIndex(LampGeometry lamp, ProductParts productParts)
        {

            var nsubType = default(NodeSubTypes);

            var result = new List<int>();

            switch (productParts)
            {
                case ProductParts.CalculationRelevantNames:
                    nsubType = NodeSubTypes.CalculationRelevantName;
                    break;
                case ProductParts.CalculationInformation:
                    nsubType = NodeSubTypes.CalculationInformation;
                    break;
                case ProductParts.LampEANCode:
                    nsubType = NodeSubTypes.LampEAN;
                    break;
                case ProductParts.LampDocumentFiles:
                    nsubType = NodeSubTypes.LampDocumentPath;
                    break;
                case ProductParts.LampOptions:
                    nsubType = NodeSubTypes.LampOption;
                    break;
                case ProductParts.LampFieldInformation:
                    nsubType = NodeSubTypes.LampFieldInformation;
                    break;
                case ProductParts.LampOEA:
                    nsubType = NodeSubTypes.LampOEA;
                    break;
                case ProductParts.LampOEABasic:
                    nsubType = NodeSubTypes.LampOEAMainDescription;
                    break;
                case ProductParts.LampOEAPower:
                    nsubType = NodeSubTypes.LampOEAPower;
                    break;
                case ProductParts.LampOEAOthers:
                    nsubType = NodeSubTypes.LampOEAOthers;
                    break;
                // Parts without a mapping leave nsubType at the enum's zero value, so they match
                // groups whose NodeSubType is 0.
                default:
                    break;
            }

            var groupCount = lamp.Groups.Count;

            // The positions are returned in ascending order, and the list is empty when no group
            // matches.
            for (var i = 0; i < groupCount; i++)
            {
                if (lamp.Groups[i].NodeSubType == (int)nsubType)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// Article counterpart of the lamp overload: it maps an article product part to a node
        /// subtype and lists the indexes of the article groups that carry it, again using the zero
        /// value for unmapped parts.
        /// </summary>
        private static List<int> GetGroupIndex(Article art, ProductParts productParts)
        {

            var nsubType = default(NodeSubTypes);

            var result = new List<int>();

            switch (productParts)
            {
                case ProductParts.ArticleEANCode:
                    nsubType = NodeSubTypes.ArticleEAN;
                    break;
                case ProductParts.VariantOptions:
                    nsubType = NodeSubTypes.VariantOption;
                    break;
                case ProductParts.ArticleOptions:
                    nsubType = NodeSubTypes.ArticleOption;
                    break;
                case ProductParts.ArticleCompatibleLamp:
                    nsubType = NodeSubTypes.CompatibleLamp;
                    break;
                case ProductParts.ArticleDocumentFiles:
                    nsubType = NodeSubTypes.DocumentPath;
                    break;
                case ProductParts.ArticleEmergencyAttachmentInformation:
                    nsubType = NodeSubTypes.EMAttachment;
                    break;
                case ProductParts.ArticleEmergencyAttachmentPareName:
                    nsubType = NodeSubTypes.EMAttachmentParentPartNumber;
                    break;
                case ProductParts.ArticleOEA:
                    nsubType = NodeSubTypes.OEA;
                    break;
                case ProductParts.ArticleOEABasic:
                    nsubType = NodeSubTypes.OEAMainDescription;
                    break;
                case ProductParts.ArticleOEAPower:
                    nsubType = NodeSubTypes.OEAPower;
                    break;
                case ProductParts.ArticleOEAOthers:
                    nsubType = NodeSubTypes.OEAOthers;
                    break;
                case ProductParts.ArticleFieldInformation:
                    nsubType = NodeSubTypes.FieldInformation;
                    break;
                case ProductParts.ArticleAccessories:
                    nsubType = NodeSubTypes.Accessory;
                    break;
                case ProductParts.ArticleSpareParts:
                    nsubType = NodeSubTypes.SparePart;
                    break;
                case ProductParts.ArticleCertificates:
                    nsubType = NodeSubTypes.Certificate;
                    break;
                case ProductParts.ArticleMountingInformation:
                    nsubType = NodeSubTypes.MountingInformation;
                    break;
                case ProductParts.ArticleMaintenanceInformation:
                    nsubType = NodeSubTypes.MaintenanceInformation;
                    break;
                case ProductParts.ArticleSensorInformation:
                    nsubType = NodeSubTypes.SensorInformation;
                    break;
                case ProductParts.ArticleControlGearInformation:
                    nsubType = NodeSubTypes.ControlGearInformation;
                    break;
                case ProductParts.ArticleWarrantyInformation:
                    nsubType = NodeSubTypes.WarrantyInformation;
                    break;
                default:
                    break;
            }

            var groupCount = art.Groups.Count;
            for (var i = 0; i < groupCount; i++)
            {
                if (art.Groups[i].NodeSubType == (int)nsubType)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// Drops the languages not present in the database and decides whether the build may go on.
        /// It returns ERROR when no language is left or the default language 0 is missing,
        /// NagModeError for nag-mode warnings, and otherwise NotExecuted, so callers test only
        /// against ERROR.
        /// </summary>
        private NonQueryResult CheckIfLanguagesOK(IEnumerable<int> listLangsChosen, out List<int> listLangsUsed, bool nagMode)
        {
            var returnValue = NonQueryResult.NotExecuted;

            var hashset = new List<int>();

            // The chosen list is copied so that unsupported ids can be removed from the copy while
            // the original is still being enumerated.
            listLangsUsed = new List<int>(listLangsChosen);

            foreach (var t in listLangsChosen)
            {
                if (!IsLangIdInDatabase(t))
                {
                    hashset.Add(t);
                    listLangsUsed.Remove(t);
                }
            }

            // defaultLangId works as a flag: -1 means no summary error, and -1000 marks the
            // summary error added at the end with langIdText.
            const int neverExistent = -1;
            var defaultLangId = -1;
            var langIdText = string.Empty;

            // In the two ERROR branches the dropped languages are not logged one by one; only the
            // summary error is added.
            if (listLangsUsed.Count == 0)
            {
                defaultLangId = -1000;
                langIdText = "No selected language supported!";
                returnValue = NonQueryResult.ERROR;
            }
            else if (!listLangsUsed.Contains(0))
            {
                defaultLangId = -1000;
                langIdText = "Default Language NOT selected!";
                returnValue = NonQueryResult.ERROR;
            }
            else if (nagMode)
            {
                // Example: chosen [0] in nag mode gives "Only Default Language selected!". Chosen
                // [0, 7, 9] with 9 unsupported gives used [0, 7], one error for 9 and
                // NagModeError.
                if ((listLangsUsed.Count == 1) && (listLangsUsed[0] == 0))
                {
                    defaultLangId = -1000;
                    langIdText = "Only Default Language selected!";
                    returnValue = NonQueryResult.NagModeError;
                }
                // Outside nag mode, unsupported languages are removed silently and no error is
                // listed for them.
                if (hashset.Count > 0)
                {
                    foreach (var id in hashset)
                    {
                        AddErrorToList(
                            new EntryError(
                                dbArtId: -1000,
                                langId: id,
                                entryCategory: SearchCategories.NONE,
                                entryPart: ProductParts.ARTICLE,
                                exception: null,
                                txt: string.Format("Language {0} not supported!", id),
                                dbTableRowValueAsDescription: "->All Articles<-"));
                    }
                    returnValue = NonQueryResult.NagModeError;
                }
            }

            // The summary error is added after all per-language errors, so with only the default
            // language left and some languages dropped, both kinds appear.
            if (defaultLangId != neverExistent)
            {
                AddErrorToList(
                    new EntryError(
                        dbArtId: -1000,
                        langId: defaultLangId,
                        entryCategory: SearchCategories.NONE,
                        entryPart: ProductParts.ARTICLE,
                        exception: null,
                        txt: langIdText,
                        dbTableRowValueAsDescription: "->All Articles<-"));                
            }

            return returnValue;
        }

        /// <summary>
        /// Writes every listed article into the search table, reporting progress and compressing
        /// the database at intervals. It returns true when at least one article was written with
        /// OK, and keeps e.Result updated with the combined outcome.
        /// </summary>
        private bool WriteArticles(ICollection<int> ids,
            List<int> languageIds,
            IEnumerable<KeyValuePair<ProductParts, SearchCategories>> criteria,
            DBA structDba,
            DoWorkEventArgs e,
            bool nagMode)
        {
            if (ids == null) return false;

            // The count is held as a double; the progress line casts it back to int for the
            // integer division.
            double idCount = ids.Count;
            var progressCounter = 0;
            var fDataSuccessfullyWrittenToSearchTable = false;
            var currentIndexArticle = 0;
            foreach (var id in ids)
            {
                // A requested token cancellation ends the loop but still runs the final
                // compression; a worker cancellation below returns at once without it.
                if (_cancellationToken != null && _cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                // The counter is incremented before the modulo, so with an interval of 50 the
                // database is compressed at the 50th, 100th and later articles, counting skipped
                // ones as well.
                if ((++currentIndexArticle % _compressionArticleInterval).Equals(0))
                {
                    CompressDatabase(structDba);
                }
                if (_backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return fDataSuccessfullyWrittenToSearchTable;
                }

                TimeIt.Start("GetIncompleteLuminaire");
                var tempArt = structDba.GetIncompleteLuminaire(id, 0);
                // Ids that yield no article, a negative ArticleInfoID or an empty
                // InternalIdentifier are skipped without any error and do not advance the progress
                // counter.
                if ((tempArt != null) &&
                    (tempArt.ArticleInfoID >= 0) &&
                    !string.IsNullOrEmpty(tempArt.InternalIdentifier))
                {
                    TimeIt.Stop("GetIncompleteLuminaire");
                    TimeIt.Start("WriteArticleInSearchTable");
                    var result = this.WriteArticleInSearchTable(tempArt, languageIds, criteria, nagMode, structDba);
                    if (result == NonQueryResult.OK)
                        fDataSuccessfullyWrittenToSearchTable = true;

                    TimeIt.Stop("WriteArticleInSearchTable");

                    // Once e.Result holds NagModeError, only a later ERROR replaces it; any other
                    // value is overwritten by each article's result. Example: OK, NagModeError, OK
                    // ends as NagModeError; OK, ERROR, OK ends as OK.
                    if(e.Result is NonQueryResult)
                        if (((NonQueryResult) e.Result) != NonQueryResult.NagModeError || result == NonQueryResult.ERROR)
                        {
                            e.Result = result;
                        }

                    // Example: the third written article out of 8 ids reports 3*100/8 = 37. With
                    // skipped ids the last value stays below 100.
                    _backgroundWorker.ReportProgress(++progressCounter*100/(int)idCount);
                }
            }

            CompressDatabase(structDba);

            return fDataSuccessfullyWrittenToSearchTable;
        }

        /// <summary>
        /// Lamp counterpart of WriteArticles with the same e.Result and progress rules. Unlike the
        /// article pass, it neither checks the cancellation token nor compresses the database.
        /// </summary>
        private bool WriteLamps(ICollection<int> ids,
            IEnumerable<int> languageIds,
            IEnumerable<KeyValuePair<ProductParts, SearchCategories>> criteria,
            DBA structDba,
            DoWorkEventArgs e,
            bool nagMode)
        {
            if (ids == null) return false;

            double idCount = ids.Count;
            var progressCounter = 0;
            var fDataSuccessfullyWrittenToSearchTable = false;

            foreach (var id in ids)
            {
                if (_backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return fDataSuccessfullyWrittenToSearchTable;
                }

                // Lamps that cannot be loaded are skipped and do not advance the progress counter.
                var lamp = structDba.GetLampUsingFileCache(id, 0, false);
                if (lamp != null)
                {
                    var result = this.WriteLampInSearchTable(-1, lamp, languageIds, criteria, SearchCategories.NONE, nagMode, structDba);

                    if (result == NonQueryResult.OK)
                        fDataSuccessfullyWrittenToSearchTable = true;

                    if (e.Result is NonQueryResult)
                        if (((NonQueryResult)e.Result) != NonQueryResult.NagModeError || result == NonQueryResult.ERROR)
                        {
                            e.Result = result;
                        }

                    _backgroundWorker.ReportProgress(++progressCounter * 100 / (int)idCount);
                }
            }

            return fDataSuccessfullyWrittenToSearchTable;
        }

        /// <summary>
        /// Runs on the background worker. It checks the chosen languages, opens the structure and
        /// search connections, writes the requested entries, and on success sets the database
        /// status and writes the zipped XML table for each usable language. Any exception from the
        /// writers propagates to the worker after the finally block closes the connections.
        /// </summary>
        private void m_BW_DoWork(object sender, DoWorkEventArgs e)
        {
            // NotExecuted is the result left behind when the argument is missing or the language
            // check fails.
            e.Result = NonQueryResult.NotExecuted;

            var argument = e.Argument as BwArgument;

            if (argument == null) return;

            List<int> languageIds;
            // A language ERROR ends the work before any connection is opened, with e.Result still
            // NotExecuted.
            if (CheckIfLanguagesOK(argument.LangIdList, out languageIds, argument.NagMode) == NonQueryResult.ERROR)
            {
                return;
            }

            this._unimplementedCombinations.Clear();

            if (argument.IDList == null || argument.IDList.Count == 0)
            {
                // An empty id list counts as an error, unlike the earlier early returns.
                e.Result = NonQueryResult.ERROR;
                return;
            }

            var fDataSuccessfullyWrittenToSearchTable = false;

            var structdDba = new DBA(_databasePath);

            var wasAlreadyOpen = false;

            try
            {
                structdDba.OpenDBConnection();

                // The structure DBA is opened before it is registered as cache, and it is closed
                // in the finally block whatever happens.
                StructureCacheSettings.SetDbaCache(structdDba);

                wasAlreadyOpen = _oleDatabaseAccess.State == ConnectionState.Open;
                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.OpenDBConnection();
                }

                // Database information is written before the per-item pass, but the switch below
                // replaces the flag it set, so the later steps depend only on the article or lamp
                // pass.
                if (argument.InfoList.Any(x => x.Key == ProductParts.DATABASE))
                {
                    fDataSuccessfullyWrittenToSearchTable = this.WriteDatabaseInformation(
                        argument.IDList, argument.LangIdList, argument.InfoList, structdDba, e, argument.NagMode);
                }

                switch (_searchTableType)
                {
                    case SearchTableType.Article :
                        fDataSuccessfullyWrittenToSearchTable = this.WriteArticles(
                            argument.IDList, argument.LangIdList, argument.InfoList, structdDba, e, argument.NagMode);
                        break;
                    case SearchTableType.Lamp:
                        fDataSuccessfullyWrittenToSearchTable = this.WriteLamps(
                            argument.IDList, argument.LangIdList, argument.InfoList, structdDba, e, argument.NagMode);
                        break;
                    default:
                        // An unknown table type throws after the finally block closes the
                        // connections; the BackgroundWorker then passes this exception to
                        // m_BW_RunWorkerCompleted as e.Error.
                        throw new NotImplementedException(_searchTableType.ToString());
                }

            }
            finally
            {
                structdDba.CloseDBConnection();

                if (!wasAlreadyOpen)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
            }

            // The status update and the XML export run only when at least one entry was written
            // with OK.
            if (fDataSuccessfullyWrittenToSearchTable)
            {
                this.SetDatabaseStatus();

                foreach (var lcid in languageIds)
                {
                    // Each language's zip is overwritten; a failure is logged and the loop goes on
                    // with the next language.
                    if (!this.WriteLanguageDependendXmlTable(lcid, true))
                    {
                        var text = string.Format("Die XML-Searchtables für Lcid '{0}' konnten nicht geschrieben werden", lcid);
                        _logger.Error(text);
                    }
                }

            }
        }

        /// <summary>
        /// Writes the database label as a search entry for each requested language, using the OLE
        /// connection the caller already opened. It returns false on an empty language list or on
        /// an unexpected exception, and true otherwise, also when the connection was closed and
        /// nothing was written.
        /// </summary>
        private bool WriteDatabaseInformation(
            List<int> iDList, 
            List<int> langIdList,
            List<KeyValuePair<ProductParts,SearchCategories>> infoList, 
            DBA structDba, 
            DoWorkEventArgs e,
            bool nagMode)
        {
            if (langIdList == null || !langIdList.Any())
            {
                return false;
            }

            try
            {
                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    var searchTableEntries = new List<SearchTableEntry>();

                    // Only the DATABASE_LABEL category is handled; other DATABASE pairs in
                    // infoList add no entries.
                    if (infoList.Any(x => ((x.Key == ProductParts.DATABASE) && (x.Value == SearchCategories.DATABASE_LABEL))))
                    {
                        foreach (var langId in langIdList)
                        {
                            string content;

                            // The label is read again for every language.
                            var databaseLabel = structDba.GetDatabaseLabel(false);

                            // Example: languages [0, 7, 9] with a translation only for 7 give
                            // three entries: the default text under 0, the translation under 7 and
                            // the default text again under 9.
                            if (langId == 0)
                            {
                                // First throws when the label has no entry for language 0; the
                                // outer catch turns that into a false result.
                                var langDepInformation = databaseLabel.LangDepInfos.First(x => x.LangID == 0);
                                var databaseInformation = new SearchTableEntry(-1, langId, ProductParts.DATABASE, SearchCategories.DATABASE_LABEL, langDepInformation.Content, -1);
                                searchTableEntries.Add(databaseInformation);
                            }
                            else if (databaseLabel.LangDepInfos.Any(langDependentInformation => langDependentInformation.Translations.ContainsKey(langId)))
                            {
                                // The first label entry holding a translation for langId is used,
                                // even when later entries hold one too.
                                content = databaseLabel.LangDepInfos.First(langDependentInformation => langDependentInformation.Translations.ContainsKey(langId)).Translations.First(x => x.Key == langId).Value;
                                var databaseInformation = new SearchTableEntry(-1, langId, ProductParts.DATABASE, SearchCategories.DATABASE_LABEL, content, -1);
                                searchTableEntries.Add(databaseInformation);
                            }
                            else
                            {        
                                //default, wenn es fuer die geforderte Sprache keine Uebersetzung gibt
                                var langDepInformation = databaseLabel.LangDepInfos.First(x => x.LangID == 0);
                                var databaseInformation = new SearchTableEntry(-1, langId, ProductParts.DATABASE, SearchCategories.DATABASE_LABEL, langDepInformation.Content, -1);
                                searchTableEntries.Add(databaseInformation);
                            }
                                
                        }
                    }

                    foreach (var searchTableEntry in searchTableEntries)
                    {
                        try
                        {
                            // Empty entries are skipped, and each insert is tried on its own, so
                            // one failed row does not stop the rest.
                            if(!searchTableEntry.IsNullOrEmpty)
                                _oleDatabaseAccess.ExecuteDBNonQuery(SqlCommands.InsertSearchTableEntry, searchTableEntry.ToParamCollection(), false);
                        }
                        catch (Exception ex)
                        {
                            // Failed inserts are listed with article id 0 and the description
                            // "Database"; they are not rethrown.
                            AddErrorToList(new EntryError(0, searchTableEntry.LangId, searchTableEntry.Category,
                                searchTableEntry.Part, ex, ex.Message, "Database"));
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Forwards the worker's progress to OnProgressChanged when a handler is attached; without
        /// a handler the progress is dropped.
        /// </summary>
        private void m_BW_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (OnProgressChanged != null)
            {
                OnProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// Handles the end of a worker run: it logs any error, closes the search connection and
        /// then either starts the second table build or reports the outcome.
        /// </summary>
        private void m_BW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null && e.Error != null)
            {
                _logger.Error(e.Error);
            }

            // The connection is closed here whatever state m_BW_DoWork left it in.
            _oleDatabaseAccess.CloseDBConnection();

            // When both tables are requested and the first pass ended with OK, the second build
            // starts with the stored settings, and OnFinished is not raised for this pass. A
            // cancelled or failed pass has no result to read.
            if (_buildBothSearchTables && !e.Cancelled && e.Error == null && e.Result is NonQueryResult && ((NonQueryResult)e.Result) == NonQueryResult.OK)
            {
                BuildSearchTableInDb(_langIds,
                                     _infosToUse,
                                     _overwrite,
                                     _alwaysRefill,
                                     _nagMode);
            }

            else
            {
                if (OnFinished != null)
                {
                    OnFinished(sender, e);
                }
                else
                {
                    string returnValue;

                    // A success message needs a run that was not cancelled, raised no error and
                    // ended with OK; NagModeError, NotExecuted and ERROR all count as failure.
                    if (!e.Cancelled && e.Error == null && e.Result is NonQueryResult && ((NonQueryResult)e.Result) == NonQueryResult.OK)
                    {
                        returnValue = "SearchTable updated";
                    }
                    else
                    {
                        returnValue = "Error during SearchTable update";
                    }

                    // Without an OnFinished handler, the outcome is shown to the user in a message
                    // box.
                    System.Windows.Forms.MessageBox.Show(returnValue, "No Finished Eventhandler implemented");
                }
            }
        }
        #endregion //PRIVATE METHODS
    }
}
