/*
 * Writes a fixed set of display texts for language ID 2052 into three text tables. For each ID and
 * language it updates the existing row, or inserts one when none exists. FixIssue returns quietly
 * for a missing database file, opens the connection it keeps in _dba, runs each Upsert in turn and
 * closes the connection in finally. An exception stops the remaining Upserts and is recorded in
 * the shared error list without being rethrown. Statements already executed stay in effect, since
 * no transaction is opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Structure.LumSearchDataAccess;

namespace Structure.FixTools
{
    public class ChineseTranslationFixer : IIssueFixer
    {
        private DBA _dba;
        private readonly List<ErrorItem> _errors;

        public ChineseTranslationFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }
            _dba = new DBA(pathToDatabaseToUpdate, false);
            try
            {
                _dba.OpenDBConnection();

                // Each call handles one ID in the named table, and the calls are independent of
                // one another.
                Upsert("LS_AttributeGroupText", "认证", "56", "2052");
                Upsert("LS_AttributeGroupText", "光分布", "72", "2052");
                Upsert("LS_AttributeText", "上下,左右摆动", "854", "2052");
                Upsert("LS_AttributeText", "格栅式", "849", "2052");
                Upsert("LS_AttributeText", "表面温度", "1107", "2052");
                Upsert("LanguageDependentInfo", "上下,左右摆动", "18", "2052");
                Upsert("LanguageDependentInfo", "可旋转和摆动", "19", "2052");
                Upsert("LanguageDependentInfo", "可微调", "20", "2052");
                Upsert("LanguageDependentInfo", "格栅式", "21", "2052");
                Upsert("LanguageDependentInfo", "(对称)窄光束 (半角 <= 15°)", "43", "2052");
                Upsert("LanguageDependentInfo", "(对称)中光束 (半角 15°… 45°)", "44", "2052");
                Upsert("LanguageDependentInfo", "(对称)宽光束 (半角 45°… 125°)", "45", "2052");
            }
            catch (System.Exception e)
            {
                _errors.Add(new ErrorItem(e,$"Exception ocurred in {nameof(ChineseTranslationFixer)}"));
            }
            finally
            {
                if (_dba.State == ConnectionState.Open)
                {
                    _dba.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion);
        }

        /// <summary>
        /// Builds the select, update and insert statements by string interpolation. The id and
        /// languageId arguments must therefore be numeric text, while value is placed inside single
        /// quotes.
        /// </summary>
        private void Upsert(string dataTable, string value, string id, string languageId)
        {
            string queryString;
            string update;
            string insert;
            // Doubling single quotes keeps the SQL string literal intact, so O'Neil becomes
            // O''Neil.
            value = value?.Replace("'", "''");

            // Each table keys its rows differently: AttributeGroupID, AttributeID or ID, each
            // combined with LanguageID. LanguageDependentInfo inserts also set DialDefined to 1
            // and SortNo to 0.
            switch (dataTable)
            {
                case "LS_AttributeGroupText":
                    queryString = $"Select * from {dataTable} where AttributeGroupID = {id} and LanguageID = {languageId}";
                    update = $"UPDATE {dataTable} SET DisplayName = '{value}' WHERE AttributeGroupID = {id} AND LanguageID = {languageId}";
                    insert =$"Insert into {dataTable} (AttributeGroupID, LanguageID, DisplayName) values ({id}, {languageId}, '{value}') ";
                    break;

                case "LS_AttributeText":
                    queryString = $"Select * from {dataTable} where AttributeID = {id} and LanguageID = {languageId}";
                    update = $"UPDATE {dataTable} SET DisplayName = '{value}' WHERE AttributeID = {id} AND LanguageID = {languageId}";
                    insert = $"Insert into {dataTable} (AttributeID, LanguageID, DisplayName) values ({id}, {languageId}, '{value}') ";
                    break;

                case "LanguageDependentInfo":
                    queryString = $"Select * from {dataTable} where ID = {id} and LanguageID = {languageId}";
                    update = $"UPDATE {dataTable} SET Content = '{value}' WHERE ID = {id} AND LanguageID = {languageId}";
                    insert = $"Insert into {dataTable} (ID, LanguageID, DialDefined, SortNo, Content) values ({id}, {languageId}, 1, 0, '{value}') ";
                    break;
               // An unknown table name makes the call a no-op.
               default: 
                    return;
            }

            // Finding an existing row switches to UPDATE, so running the fix twice rewrites the
            // same text instead of adding duplicate rows.
            if (_dba.ExecuteDBQuery(queryString, null, false).Rows.Count > 0)
            {
                _dba.ExecuteDBNonQuery(update, null, false);
            }
            else
            {
                _dba.ExecuteDBNonQuery(insert, null, false);
            }
        }
    }
}
