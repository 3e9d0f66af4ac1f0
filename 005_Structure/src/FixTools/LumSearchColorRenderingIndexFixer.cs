/*
 * Moves the values of attribute 1293 in LS_AttributeValues from MinValue into SingleValue, then
 * clears MinValue and MaxValue. It does this with two UPDATE statements, and the connection is
 * closed in a finally block while exceptions still propagate to the caller.
 */
using System;
using System.Data;

namespace Structure.FixTools
{
    internal class LumSearchColorRenderingIndexFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
                return;
            
            var dbConnector = new DBA(pathToDatabaseToUpdate, false);
            try
            {
                dbConnector.OpenDBConnection();
                // This must run before the clearing update below, or MinValue would already be
                // null when copied. Example: a row with SingleValue null and MinValue 80 gets
                // SingleValue 80, while a row that already has SingleValue 90 keeps 90.
                dbConnector.ExecuteDBNonQuery("UPDATE LS_AttributeValues SET " +
                                              " SingleValue = MinValue WHERE AttributeID = 1293 AND SingleValue IS NULL", null, false);
                // Clears the range on every row of the attribute, including rows whose SingleValue
                // was already set.
                dbConnector.ExecuteDBNonQuery("UPDATE LS_AttributeValues SET " +
                                              " MinValue = null, " +
                                              " MaxValue = null WHERE AttributeID = 1293", null, false);
            }
            finally
            {
                if (dbConnector.State == ConnectionState.Open)
                {
                    dbConnector.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            // Color Rendering Index value is stored in SingleValue, it was stored incorrectly in MinValue before
            var greaterThenOlder = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
            return greaterThenOlder;
        }
    }
}
