using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Text;

using Dial.Data.OleDatabases;

namespace Structure
{
    /// <summary>
    /// Helps to analyze and repair the content of the LanguageDependentInfo table in ElumDat2.
    /// </summary>
    public static class LdiTableHelper
    {
        /// <summary>
        /// Represents the table on which to perform an operation.
        /// </summary>
        public enum LanguageDependentTable
        {
            /// <summary>
            /// The table LanguageDependentInfo.
            /// </summary>
            LanguageDependentInformation,
            /// <summary>
            /// The table SearchTable.
            /// </summary>
            SearchTable
        }

        /// <summary>
        /// Gets a list of languages for which the LanguageDependentInfo table is incomplete (has too few entries).
        /// </summary>
        /// <param name="languageDependentTable">Represents the table on which to perform an operation.</param>
        /// <param name="languageIds"></param>
        /// <param name="databaseAccess"></param>
        /// <param name="incompleteLanguages"></param>
        /// <returns>Returns the number of incomplete languages.</returns>
        public static int GetIncompleteLanguages(LanguageDependentTable languageDependentTable, List<int> languageIds, DBA databaseAccess, out List<int> incompleteLanguages)
        {
            string selectString;
            switch (languageDependentTable)
            {
                case LanguageDependentTable.LanguageDependentInformation:
                    // A count above zero means at least one ID exists for language 0 but has no
                    // row for the checked language.
                    selectString = @"SELECT COUNT(ID) AS IdCount FROM LanguageDependentInfo WHERE LanguageID=0 AND ID NOT IN (SELECT ID FROM LanguageDependentInfo WHERE LanguageID=[LangIdToCheck:])";
                    break;
                case LanguageDependentTable.SearchTable:
                    // Counts ArticleNodeID but matches on ID in the subquery; both columns belong
                    // to SearchTable.
                    selectString = @"SELECT COUNT(ArticleNodeID) AS IdCount FROM SearchTable WHERE LanguageID=0 AND ID NOT IN (SELECT ID FROM SearchTable WHERE LanguageID=[LangIdToCheck:])";
                    break;
                default:
                    throw new ArgumentException();
            }

            return GetIncompleteLanguages(selectString, languageIds, databaseAccess, out incompleteLanguages);
        }

        /// <summary>
        /// Opens the connection only if it was closed on entry and closes it again afterwards, so a
        /// caller holding an open connection keeps it open.
        /// </summary>
        private static int GetIncompleteLanguages(string selectString, IEnumerable<int> languageIds, DBA databaseAccess, out List<int> incompleteLanguages)
        {
            // actual ConnectionState
            bool tmpCons = databaseAccess.State == ConnectionState.Open;
            // Always a new list, so an empty languageIds yields an empty list and a return value
            // of 0.
            incompleteLanguages = new List<int>();

            try
            {
                if (!tmpCons)
                {
                    if (databaseAccess.State != ConnectionState.Open)
                    {
                        databaseAccess.OpenDBConnection();
                    }
                }

                foreach (int checkedLanguageId in languageIds)
                {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parColl = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parColl.Add(new OleDatabaseCommandParameter("LangIdToCheck:", OleDbType.Integer, checkedLanguageId));

                    // COUNT always returns one row, so Rows[0] exists even when nothing matches.
                    using (DataTable table = databaseAccess.ExecuteDBQuery(selectString, parColl, false))
                    {
                        var count = Convert.ToInt32(table.Rows[0]["IdCount"]);
                        if (count > 0)
                        {
                            incompleteLanguages.Add(checkedLanguageId);
                        }
                    }
                }
            }
            finally
            {
                if (!tmpCons)
                {
                    if (databaseAccess.State != ConnectionState.Closed)
                    {
                        databaseAccess.CloseDBConnection();
                    }
                }
            }

            // Equals the number of languages with at least one missing ID, not the number of
            // missing rows.
            return incompleteLanguages.Count;
        }

        /// <summary>
        /// Gets a list of languages for which at least one entry in the LanguageDependentInformation table is continuously empty -
        /// although English is filled out.
        /// </summary>
        /// <param name="languageIds"></param>
        /// <param name="database"></param>
        /// <param name="incompleteLanguages"></param>
        /// <returns>Returns the number of incomplete languages.</returns>
        public static int HasTableEmptyTranslations(List<int> languageIds, DBA database, out List<int> incompleteLanguages)
        {
            // actual ConnectionState
            bool tmpCons = database.State == ConnectionState.Open;
            incompleteLanguages = new List<int>();

            // Language 0 is the reference: an ID counts when its language-0 content is non-empty
            // and the checked language has no non-empty row for it. Example: language 0 has "Lamp"
            // for ID 7 and language 5 has '' for ID 7, so language 5 is reported.
            string selectString = @"SELECT COUNT(ID) AS IdCount FROM LanguageDependentInfo WHERE LanguageID=0"

                              + @" AND ID NOT IN (SELECT ID FROM LanguageDependentInfo WHERE LanguageID=[LangIdToCheck:] AND Content<>'')" +
                                @" AND Content<>''";

            if (!tmpCons)
            {
                // Opened before the try, so if opening throws, the finally never tries to close.
                database.OpenDBConnection();
            }

            try
            {
                foreach (int checkedLanguageId in languageIds)
                {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parColl = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parColl.Add(new OleDatabaseCommandParameter("LangIdToCheck:", OleDbType.Integer, checkedLanguageId));

                    using (DataTable table = database.ExecuteDBQuery(selectString, parColl, false))
                    {
                        var count = Convert.ToInt32(table.Rows[0]["IdCount"]);
                        if (count > 0)
                        {
                            incompleteLanguages.Add(checkedLanguageId);
                        }
                    }
                }
            }
            finally
            {
                if (!tmpCons)
                {
                    if (database.State != ConnectionState.Closed)
                    {
                        database.CloseDBConnection();
                    }
                }
            }

            return incompleteLanguages.Count;
        }

        /// <summary>
        /// Deletes empty entries for the given language Id.
        /// </summary>
        /// <param name="languages"></param>
        /// <param name="database"></param>
        /// <returns></returns>
        public static int DeleteEmptyTranslations(List<int> languages, DBA database)
        {
            // actual ConnectionState
            bool tmpCons = database.State == ConnectionState.Open;
            int toReturn = 0;
            try
            {
                if (!tmpCons)
                {
                    database.OpenDBConnection();
                }

                // Only rows whose Content is exactly the empty string are removed; NULL content
                // does not match '' and stays.
                string deleteString = @"DELETE FROM LanguageDependentInfo WHERE LanguageID = [LangID:] AND Content = ''";
                foreach (int languageId in languages)
                {
                    // The id is cast to char and then passed as an Integer parameter, so it is
                    // narrowed to 16 bits on the way.
                    var langInt = (char)languageId;
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parColl = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    // Registered as "LangID:" to match the statement's placeholder
                    // "[LangID:]".
                    parColl.Add(new OleDatabaseCommandParameter("LangID:", OleDbType.Integer, langInt));

                    // Sums the affected-row counts over all languages, giving the total number of
                    // deleted rows.
                    toReturn += database.ExecuteDBNonQuery(deleteString, parColl, false);
                }
            }
            finally
            {
                if (!tmpCons)
                {
                    if (database.State != ConnectionState.Closed)
                    {
                        database.CloseDBConnection();
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Fills all tables in the database table LanguageDependentInfo which have got
        /// no entry for the given language Id(s) by copying the English and Right Hand Traffic
        /// entries.
        /// </summary>
        /// <param name="languageIds"></param>
        /// <param name="databaseAccess"></param>
        /// <returns>Returns the number of inserted rows.</returns>
        public static int FillLanguageDependentInfos(List<int> languageIds, DBA databaseAccess)
        {
            // Template language 0 is the one the summary refers to as English and Right Hand
            // Traffic.
            return FillLanguageDependentInfos(languageIds, 0, databaseAccess);
        }

        /// <summary>
        /// Fills all tables in the database table LanguageDependentInfo which have got
        /// no entry for the given language Id(s) by copying the entries of the template language Id.
        /// </summary>
        /// <param name="languageIds"></param>
        /// <param name="templateLangId"></param>
        /// <param name="databaseAccess"></param>
        /// <returns>Returns the number of inserted rows.</returns>
        public static int FillLanguageDependentInfos(List<int> languageIds, int templateLangId, DBA databaseAccess)
        {
            // actual ConnectionState
            bool tmpCons = databaseAccess.State == ConnectionState.Open;

            int inserted = 0;

            try
            {
                if (!tmpCons)
                {
                    if (databaseAccess.State != ConnectionState.Open)
                    {
                        databaseAccess.OpenDBConnection();
                    }
                }

                foreach (int languageId in languageIds)
                {
                    var parameterCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    // Each placeholder appears once in the statement, so the same value is
                    // registered under two names, one for each occurrence. The values are bound
                    // by position, so they are added in the order of the placeholders.
                    parameterCollection.Add(new OleDatabaseCommandParameter("MissingLanguageID1:", OleDbType.Integer, languageId));
                    parameterCollection.Add(new OleDatabaseCommandParameter("TemplateLangID1:", OleDbType.Integer, templateLangId));
                    parameterCollection.Add(new OleDatabaseCommandParameter("TemplateLangID2:", OleDbType.Integer, templateLangId));
                    parameterCollection.Add(new OleDatabaseCommandParameter("MissingLanguageID2:", OleDbType.Integer, languageId));

                    // Only IDs that have no row at all for the target language are copied, so
                    // running it twice inserts nothing the second time. CopiedFrom records the
                    // template language. An ID that already has an empty row for the target is not
                    // refilled.
                    var insertString = @"INSERT INTO LanguageDependentInfo" +
                                       @" (ID, LanguageID, DialDefined, SortNo, LanguageDependentInfoTypeID, Content, CopiedFrom)" +
                                       @" SELECT LanguageDependentInfo.ID, [MissingLanguageID1:] AS LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.SortNo, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.[Content], [TemplateLangID1:] As CopiedFrom" +
                                       @" FROM LanguageDependentInfo" +
                                       " WHERE LanguageDependentInfo.LanguageID=[TemplateLangID2:] AND ID NOT IN (SELECT DISTINCT LanguageDependentInfo.ID FROM LanguageDependentInfo WHERE LanguageDependentInfo.LanguageID=[MissingLanguageID2:]);";

                    // The return value is the number of rows inserted for this language and is
                    // added to the running total.
                    var countInserted = databaseAccess.ExecuteDBNonQuery(insertString, parameterCollection, false);
                    inserted += countInserted;
                }
            }
            finally
            {
                if (!tmpCons)
                {
                    if (databaseAccess.State != ConnectionState.Closed)
                    {
                        databaseAccess.CloseDBConnection();
                    }
                }
            }

            return inserted;
        }

        private static bool UpdateSearchCriterion(DBA database, string dcName, string dcValueDefault, string dcValueTranslation, int languageId)
        {
            // A negative language id is rejected before the connection is touched.
            if (languageId < 0)
            {
                return false;
            }

            // actual ConnectionState
            bool tmpCons = database.State == ConnectionState.Open;
            if (!tmpCons)
            {
                database.OpenDBConnection();
            }

            try
            {
                DesignCategory dc;
                // The criterion is looked up by its name and its language-0 value.
                if (database.GetSearchCriterion(dcName, dcValueDefault, 0, false, out dc))
                {
                    LanguageDependentInformation ldi = dc.GetNameLDI();

                    if (ldi.Translations.ContainsKey(languageId))
                    {
                        // Overwrites an existing translation for this language or adds a new one.
                        ldi.Translations[languageId] = dcValueTranslation;
                    }
                    else
                    {
                        ldi.Translations.Add(languageId, dcValueTranslation);
                    }
                    // Without this flag the translations would be left out when saving.
                    ldi.SaveTranslations = true;

                    // Tries an update first and only inserts if the update fails; false only when
                    // both fail.
                    if (!database.UpdateLanguageDependentInfo(ldi, false) && !database.SaveLanguageDependentInformation(ldi))
                    {
                        return false;
                    }
                }
            }
            finally
            {
                if (!tmpCons)
                {
                    if (database.State != ConnectionState.Closed)
                    {
                        database.CloseDBConnection();
                    }
                }
            }

            // An unknown criterion still returns true and is counted as modified by the callers.
            return true;
        }

        private static bool UpdateSearchCriterionFromTextLine(DBA database, string textLine)
        {
            // RemoveEmptyEntries shifts the columns left when a field is empty, e.g. "A;;5;X"
            // gives three parts and is rejected.
            string[] splittedLine = textLine.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            if (splittedLine.Length < 4)
            {
                return false;
            }

            int languageId;
            string dcName = splittedLine[0].Trim();
            string dcValueDefault = splittedLine[1].Trim();
            // Column 3 is the translation; any further columns are ignored.
            string dcValueTranslation = splittedLine[3].Trim();

            if (string.IsNullOrEmpty(dcValueTranslation))
            {
                return false;
            }

            // The id is parsed without trimming; int.TryParse accepts leading and trailing white
            // space.
            return int.TryParse(splittedLine[2], out languageId) && UpdateSearchCriterion(database, dcName, dcValueDefault, dcValueTranslation, languageId);
        }

        /// <summary>
        /// Updates the search criteria names and values by using semicolon-delimited text file.
        /// You can export the full search criteria list to the file and adapt the modified values by using a metafile editors (Excel, SimpleTextViewer, etc.). 
        /// The columns are: NAME DEFAULT LANGUAGE_ID TRANSLATION
        /// </summary>
        /// <param name="templateFilePath"></param>
        /// <param name="database"></param>
        /// <returns>Returns the number of modified rows.</returns>
        public static int UpdateSearchCriteriaFromFile(string templateFilePath, DBA database)
        {
            // Encoding.Default is the system ANSI code page, so files saved as UTF-8 may show
            // wrong characters.
            Encoding encoding = Encoding.Default; // e.g. Encoding Windows-1252
            return UpdateSearchCriteriaFromFile(templateFilePath, database, encoding);
        }

        /// <summary>
        /// Updates the search criteria names and values by using semicolon-delimited text file.
        /// You can export the full search criteria list to the file and adapt the modified values by using a metafile editors (Excel, SimpleTextViewer, etc.). 
        /// The columns are: NAME SEPARATOR DEFAULT SEPARATOR LANGUAGE_ID SEPARATOR TRANSLATION
        /// </summary>
        /// <param name="templateFilePath"></param>
        /// <param name="database"></param>
        /// <param name="encoding"></param>
        /// <returns>Returns the number of modified rows.</returns>
        public static int UpdateSearchCriteriaFromFile(string templateFilePath, DBA database, Encoding encoding)
        {
            // actual ConnectionState
            bool tmpCons = database.State == ConnectionState.Open;
            int counter = 0;

            if (!tmpCons)
            {
                // The connection is opened once for the whole file, so the per-line calls do not
                // open and close it each time.
                database.OpenDBConnection();
            }

            try
            {
                using (StreamReader reader = new StreamReader(templateFilePath, encoding))
                {
                    string line;
                    // Each line is handled on its own; a bad line is skipped and not counted, and
                    // reading goes on.
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (UpdateSearchCriterionFromTextLine(database, line))
                        {
                            counter++;
                        }
                    }
                }
            }
            finally
            {
                if (!tmpCons)
                {
                    if (database.State != ConnectionState.Closed)
                    {
                        database.CloseDBConnection();
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// Updates the search criteria names and values by using semicolon-delimited text block.
        /// You can export the full search criteria list to the file and adapt the modified values by using a metafile editors (Excel, SimpleTextViewer, etc.).
        /// The columns are: NAME SEPARATOR DEFAULT SEPARATOR LANGUAGE_ID SEPARATOR TRANSLATION
        /// </summary>
        /// <param name="textBlock"></param>
        /// <param name="database"></param>
        /// <returns>Returns the number of modified rows.</returns>
        public static int UpdateSearchCriteriaFromText(string textBlock, DBA database)
        {
            int counter = 0;

            // Splits on CR and LF separately, so CRLF yields an extra empty line; that line has
            // too few columns and is skipped.
            var splittedTextBlock = textBlock.Split(Environment.NewLine.ToCharArray()); //split to single lines
            foreach (string line in splittedTextBlock)
            {
                if (UpdateSearchCriterionFromTextLine(database, line))
                {
                    counter++;
                }
            }
            return counter;
        }
    }
}
