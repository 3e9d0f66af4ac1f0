using System;
using Dial.Data.OleDatabases;
using SearchTableWorksEnums;
using Structure;

namespace SearchTableWorks
{
    /// @brief All functions for the search table in the download panel.
    /// @file SearchTableManager.cs
    public partial class SearchTableManager : IDisposable
    {
        #region Statics

        #region add file id methods
        /// <summary> Sets relevant Entry.Id of the Entry.Value of the SearchTableEntry. </summary>
        /// <param name="lamp">LampGeometry data of a LampGeometry object</param>
        /// <param name="internalName">Internal name of the searched additional file</param>
        /// <param name="entry">Entry which should contain the file id</param>
        private static bool AddLampAdditionalFileIdToEntry(ref LampGeometry lamp, string internalName, ref SearchTableEntry entry)
        {
            // Files of subtype 28 are the additional documents; the name match is
            // case-insensitive, so "Manual" and "manual" are the same file.
            foreach (File f in lamp.Files)
            {
                if (f.NodeSubType != 28)
                    continue;
                if (f.LanguageID != entry.LangId)
                    continue;
                if (f.InternalName.ToLower() != internalName.ToLower())
                    continue;
                entry.Value = f.ID;
                return true;
            }

            // Second pass runs only when no file in the entry's language exists, so a language-0
            // file never overrides a language-specific one.
            foreach (File f in lamp.Files)
            {
                if (f.NodeSubType != 28)
                    continue;
                if (f.LanguageID != 0)
                    continue;
                if (f.InternalName.ToLower() != internalName.ToLower())
                    continue;
                entry.Value = f.ID;
                return true;
            }
            return false;
        }

        /// <summary> Sets relevant Entry.Id of the Entry.Value of the SearchTableEntry. </summary>
        /// <param name="basicFilesObject">Object containing the additional file with the value ID in its Files list</param>
        /// <param name="internalName">Internal name of the searched additional file</param>
        /// <param name="entry">Entry which should contain the file id</param>
        private static bool AddBasicAdditionalFileIdToEntry(BasicFilesObject basicFilesObject, string internalName, ref SearchTableEntry entry)
        {
            foreach (File f in basicFilesObject.Files)
            {
                if (f.NodeSubType != 28)
                    continue;
                if (f.InternalName.ToLower() != internalName.ToLower())
                    continue;
                if (f.LanguageID != entry.LangId)
                    continue;
                entry.Value = f.ID;
                return true;
            }
            // This fallback ignores the language, so it takes the first type-28 file with the name
            // in any language, not only language 0.
            foreach (File f in basicFilesObject.Files)
            {
                if (f.NodeSubType != 28)
                {
                    continue;
                }
                if (f.InternalName.ToLower() != internalName.ToLower())
                {
                    continue;
                }
                entry.Value = f.ID;
                return true;
            }
            return false;
        }

        /// <summary> Sets relevant Entry.Id of the Entry.Value of the SearchTableEntry. </summary>
        /// <param name="group">Group data of a Group object</param>
        /// <param name="internalName">Internal name of the searched additional file</param>
        /// <param name="entry">Entry which should contain the file id</param>
        private static bool AddGroupAdditionalFileIdToEntry(ref Group group, string internalName, ref SearchTableEntry entry)
        {
            // -1 marks "no default-language file seen"; a default file that appears after the
            // wanted-language one is ignored because the wanted one returns at once.
            var tempValue = -1;
            foreach (var content in group.ContentList)
            {
                if (content.Content is File && ((File)content.Content).NodeSubType == 28)
                {
                    if (((File)content.Content).InternalName.ToLower() != internalName.ToLower())
                    {
                        continue;
                    }
                    if (((File)content.Content).LanguageID == entry.LangId)
                    {
                        entry.Value = ((File)content.Content).ID;
                        return true;
                    }
                    if (((File)content.Content).LanguageID == 0)
                    {
                        tempValue = ((File)content.Content).ID;
                    }
                }
            }
            // A default-language file whose ID is 0 or below is treated as not found, unlike the
            // lamp and basic lookups, which accept any ID.
            if (tempValue <= 0) return false;
            entry.Value = tempValue;
            return true;
        }
        #endregion

        private QueryResult PreFilterDbTable(int langId, bool overrideExistent = false)
        {
            QueryResult returnValue = QueryResult.Error;
            #region check for database connection opened or not and open the connection
            // The connection is closed afterwards only if this method opened it, so a caller
            // holding an open connection keeps it open.
            bool wasConnectionOpenBeforeQuery = _oleDatabaseAccess.State == System.Data.ConnectionState.Open;
            if (!wasConnectionOpenBeforeQuery)
            {
                _oleDatabaseAccess.OpenDBConnection();
            }

            #endregion
            try
            {
                // OpenDBConnection may fail to open the connection; then nothing runs and the
                // method returns Error.
                if (_oleDatabaseAccess.State == System.Data.ConnectionState.Open)
                {
                    // Parameter
                    #region Build DataBase Command Parameters
                    var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parameters.Add(new OleDatabaseCommandParameter("LangId:", System.Data.OleDb.OleDbType.Integer, langId));
                    #endregion
                    #region Execute DataBase Command
                    _table = _oleDatabaseAccess.ExecuteDBQuery(SearchTableManager.SqlCommands.PreFilterLangIdString, parameters,false);
                    #endregion
                    #region Examine search result
                    // Used in the read method to check the last language searched in
                    if (_table.Rows.Count != 0)
                    {
                        #region If result
                        returnValue = QueryResult.IdFound;
                        // LangId records the language the current _table holds; the read method
                        // compares against it to avoid querying again.
                        LangId = langId;
                        //Create the fastWriter of lampeditor.dat(langIndex).xml(like) table.
                        WriteLanguageDependendXmlTable(langId, overrideExistent);
                        #endregion
                    }
                    else
                    {
                        #region If no result
                        // -1 marks that _table holds no usable rows for any language, so the next
                        // read queries again.
                        LangId = -1;
                        returnValue = QueryResult.NoResult;
                        #endregion
                    }
                    #endregion
                }
            }
            catch
            {
                // Any failure, including a failure inside WriteLanguageDependendXmlTable, is
                // reported as NoResult rather than Error, and LangId is reset so stale rows are
                // not reused.
                LangId = -1;
                returnValue = QueryResult.NoResult;
            }
            finally
            {
                #region close database connection if the database connection was closed before this query
                // Runs after the catch as well, so a connection opened here is closed even when
                // the query throws.
                if (!wasConnectionOpenBeforeQuery)
                {
                    _oleDatabaseAccess.CloseDBConnection();
                }
                #endregion
            }
            return returnValue;
        }
        #endregion
    }
}
