/*
 * Widens the EnergyLabel column of LampData to TEXT(255) in a database file and records any
 * failure in a shared error list. FixIssue opens a connection, starts a transaction and runs one
 * ALTER TABLE. It then always ends the transaction and closes the connection. UpdateRequired
 * decides from the last-opened version whether the fix should run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
    public class EnergyLabelEnlargeFieldFixer : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;
        private string _pathToDatabase;


        public EnergyLabelEnlargeFieldFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }


        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // An empty path or a missing file returns silently, without adding an error.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            _pathToDatabase = pathToDatabaseToUpdate;
            var dbAccess = new DBA(_pathToDatabase, false);

            try
            {
                dbAccess.OpenDBConnection();

                const string query = "ALTER TABLE LampData ALTER COLUMN EnergyLabel TEXT(255);";

                dbAccess.BeginTransaction();
                dbAccess.ExecuteDBNonQuery(query, null, true);
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back and the exception is stored in _errors
                // instead of being rethrown.
                dbAccess.RollBackTransaction();
                _errors.Add(new ErrorItem(ex, "Exception occured in EnergyLabelEnlargeFieldFixer"));
            }
            finally
            {
                // EndTransaction runs in finally, so it also follows a rollback.
                dbAccess.EndTransaction();
                if (dbAccess.State == ConnectionState.Open)
                {
                    dbAccess.CloseDBConnection();
                }
            }
        }


        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.0") &&
                !Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.1.0");
        }
    }
}
