/*
 * Copies language-dependent info records of type 10 from a template database into a target
 * database where they are missing. FixIssue first reads all such rows from the template and closes
 * that connection. It then opens the target, checks each template row by ID and LanguageID, and
 * inserts a row with DialDefined 1 and SortNo 0 when none exists. There is no catch, so exceptions
 * reach the caller after the connections are closed.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class MissingDesignCriteriaFixer : IIssueFixer
    {
        private readonly string _pathToTemplateDatabase;

        /// <summary>
        /// Leaves _pathToTemplateDatabase null, and FixIssue uses that field as the template path.
        /// </summary>
        public MissingDesignCriteriaFixer()
        {
        }

        public MissingDesignCriteriaFixer(string pathToTemplateDatabase)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            var databaseToUpdate = new DBA(pathToDatabaseToUpdate, false);
            var templateDatabase = new DBA(_pathToTemplateDatabase, false);
            DataTable templateDialDefinedTable;

            try
            {
                templateDatabase.OpenDBConnection();
                const string queryTemplateDbForDialDefinedInfos =
                    "SELECT * FROM LanguageDependentInfo WHERE LanguageDependentInfoTypeID = 10";
                // A failing query is not caught here: the finally only closes the template
                // connection, and the exception propagates.
                templateDialDefinedTable = templateDatabase.ExecuteDBQuery(queryTemplateDbForDialDefinedInfos, null, false);
            }
            finally
            {
                templateDatabase.CloseDBConnection();
            }

            // A null result means there is nothing to copy, and the target database is never
            // opened.
            if (templateDialDefinedTable == null)
            {
                return;
            }

            try
            {
                databaseToUpdate.OpenDBConnection();

                const string queryCheckIfRecordExists =
                    "SELECT ID, LanguageID FROM LanguageDependentInfo WHERE ID = [ID:] AND LanguageID = [LangID:];";
                const string queryInsertRecordIfMissing =
                    "INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, SortNo, LanguageDependentInfoTypeID, Content) " +
                    "VALUES ( [ID:], [LanguageID:], 1, 0, 10, [Content:]);";

                foreach (DataRow row in templateDialDefinedTable.Rows)
                {
                    var id = Convert.ToInt32(row["ID"]);
                    var langId = Convert.ToInt32(row["LanguageID"]);
                    var content = Convert.ToString(row["Content"]);
                    // The parameter names match the [ID:] and [LangID:] placeholders in the check
                    // query, and a row is treated as missing when the query returns zero rows.
                    if (databaseToUpdate.ExecuteDBQuery(queryCheckIfRecordExists,
                            new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                            {
                                new OleDatabaseCommandParameter("ID", OleDbType.Integer, id),
                                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langId)
                            }, true).Rows.Count == 0)
                    {
                        // Inserts only after the check finds no row, so running the fixer again
                        // adds no duplicate for the same ID and LanguageID.
                        databaseToUpdate.ExecuteDBNonQuery(queryInsertRecordIfMissing,
                            new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                            {
                                new OleDatabaseCommandParameter("ID", OleDbType.Integer, id),
                                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langId),
                                new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, content)
                            }, false);
                    }
                }
            }
            finally
            {
                if (databaseToUpdate.State == ConnectionState.Open)
                {
                    databaseToUpdate.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger("3.6.0.0", Helper.LastOpenendWithDmsVersion) &&
                !Helper.IsSecondVersionBigger("3.8.6.1", Helper.LastOpenendWithDmsVersion);
        }
    }
}
