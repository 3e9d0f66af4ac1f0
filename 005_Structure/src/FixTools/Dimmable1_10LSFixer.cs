/*
 * Sets the LS_AttributeText display name of attribute 1299 for language 2057 to a fixed text
 * inside one transaction, and UpdateRequired decides by a version check whether that applies.
 * FixIssue opens its own DBA connection and adds any failure to the shared error list instead of
 * throwing. Its finally block ends the transaction and closes a connection that is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class Dimmable1_10LSFixer : IIssueFixer
    {
        /// <summary>
        /// Filled by FixIssue when an exception occurs; the caller keeps a reference to the same
        /// list and reads the errors after the call.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        public Dimmable1_10LSFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // An empty or nonexistent path returns without opening a connection and without adding
            // an error.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate)
                || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }
            _pathToDatabase = pathToDatabaseToUpdate;
            DBA dba = null;
            try
            {
                dba = new DBA(_pathToDatabase, false);
                dba.OpenDBConnection();
                string strSQl = "UPDATE LS_AttributeText " +
                                "SET DisplayName = 'Dimmable 1..10V' " +
                                "WHERE (AttributeID)=1299 AND (LanguageID)=2057;";
                dba.BeginTransaction();
                dba.ExecuteDBNonQuery(strSQl, null, true);
            }
            catch (Exception ex)
            {
                // dba is null only when the DBA constructor itself threw, so no rollback is
                // attempted then.
                if (dba != null)
                    dba.RollBackTransaction();
                _errors.Add(new ErrorItem(ex, "Exception occured in Dimmable1_10LSFixer."));
            }
            finally
            {
                if (dba != null)
                {
                    dba.EndTransaction();
                    if (dba.State == ConnectionState.Open)
                    {
                        dba.CloseDBConnection();
                    }
                }
            }
        }
        private string _pathToDatabase;

        public bool UpdateRequired()
        {
            var greaterThanOlder = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.2.2");
            return greaterThanOlder;
        }

    }
}
