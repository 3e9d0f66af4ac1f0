/*
 * Stamps every Article row whose LastModified is null with the current time, in a single
 * parameterized UPDATE.
 */
using System;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class LastModifiedSetFixer : IIssueFixer
    {

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dba = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // DateTime.Now is read once, so all rows updated by this call get the same value,
                // and rows that already have a date are left unchanged.
                parameters.Add(new OleDatabaseCommandParameter("ModifiedData:", OleDbType.DBDate, DateTime.Now));
                const string sqlQuery = @"UPDATE Article SET LastModified = [ModifiedData:] WHERE LastModified is null";

                dba.Dba.ExecuteDBNonQuery(sqlQuery, parameters, false);
            }
        }

        public bool UpdateRequired()
        {
            //LastModified col was first added with version 3.9.0.0
            var greaterThanOlder = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
            return greaterThanOlder;
        }
    }
}
