/*
 * Base class for fixers that copy missing rows from a template table into a production table. For
 * each template row, it builds a SELECT that checks whether production already has a row with the
 * same check-column values, and it inserts the row only when none is found. The overloads default
 * the id column to "ID" and the check columns to the insert columns.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using Data;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    abstract class DbSetSyncFixer : IIssueFixer
    {
        public abstract void FixIssue(string pathToDatabaseToUpdate);

        public abstract bool UpdateRequired();

        /// <summary>
        /// Checks every insert column and uses a caller-chosen id column.
        /// </summary>
        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string idColumnn,
            string[] insertColumns)
        {
            SyncTableIfDbSetsAreMissing(prod, tpl, table, idColumnn, insertColumns, insertColumns);
        }

        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string[] insertColumns)
        {
            SyncTableIfDbSetsAreMissing(prod, tpl, table, "ID", insertColumns, insertColumns);
        }

        /// <summary>
        /// Checks only the given subset of columns and uses "ID" as the id column.
        /// </summary>
        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string[] checkColumns,
            string[] insertColumns)
        {
            SyncTableIfDbSetsAreMissing(prod, tpl, table, "ID", checkColumns, insertColumns);
        }

        /// <summary>
        /// The INSERT is parameterised, while the existence check embeds its values as text. Only
        /// template columns named in insertColumns are read.
        /// </summary>
        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string idColumnn, string[] checkColumns,
            string[] insertColumns)
        {
            var insertColumnsJoined = String.Join(", ", insertColumns);
            var queryString = "SELECT " + insertColumnsJoined + " FROM " + table;
            var dataTable = tpl.ExecuteDBQuery(queryString, null, false);
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                var insertStatement = "INSERT INTO " + table + "(" + insertColumnsJoined + ") VALUES (";
                var querySetStatement = "SELECT * FROM " + table + " WHERE ";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                var parametersJoined = new string[insertColumns.Length];
                for (int i = 0; i < insertColumns.Length; i++)
                {
                    var columnName = insertColumns[i];
                    var columnValWithType = row[columnName];
                    var columnValWithoutType = columnValWithType.ToString();
                    // Values that are neither string nor int, including DBNull, are bound as
                    // Variant.
                    var oleType = OleDbType.Variant;
                    parametersJoined[i] = "[" + columnName + ":]";
                    if (columnValWithType is string)
                    {
                        oleType = OleDbType.VarWChar;
                        // For the existence check, strings are quoted inline with doubled
                        // apostrophes. Other non-null values go in as their ToString() text.
                        columnValWithoutType = "'" + columnValWithoutType.Replace("'", "''") + "'";
                    }
                    else if (columnValWithType is int)
                    {
                        oleType = OleDbType.Integer;
                    }
                    parameters.Add(new OleDatabaseCommandParameter(parametersJoined[i], oleType, columnValWithType));
                    if (checkColumns.Contains(insertColumns[i]))
                    {
                        // For example, a DA_Category row with ID 5, Name "O'Neil" and SectionId 3
                        // yields the condition "ID=5 AND Name='O''Neil' AND SectionId=3 AND  1".
                        querySetStatement += insertColumns[i] + (columnValWithType is DBNull ? " IS NULL" : "=" + columnValWithoutType) + " AND ";
                    }
                }
                // The constant 1 closes the trailing AND. With no check columns the condition
                // becomes "WHERE  1", which matches any row, so the insert happens only when the
                // production table is empty.
                querySetStatement = querySetStatement + " 1;";
                insertStatement += String.Join(", ", parametersJoined);
                insertStatement += ");";
                var checkCountTable = prod.ExecuteDBQuery(querySetStatement, null, true);
                if (checkCountTable.Rows.Count <= 0)
                {
                    // When ID is not copied and the id column is "ID", the statement is rebuilt
                    // with an extra ID column bound to the next free production ID. A custom id
                    // column such as SectionId adds nothing.
                    if (!insertColumns.Any(x => x.Equals("ID")) && idColumnn == "ID")
                    {
                        var nextFreeId = prod.GetNextFreeID(table, idColumnn, true);
                        parameters.Add(new OleDatabaseCommandParameter("ID:", OleDbType.Integer, nextFreeId));
                        insertStatement = "INSERT INTO " + table + "(" + insertColumnsJoined + ", ID) VALUES (";
                        insertStatement += String.Join(", ", parametersJoined);
                        insertStatement += ", [ID:]);";
                    }

                    prod.ExecuteDBNonQuery(insertStatement, parameters, true);
                }
            }
        }
    }
}
