/*
 * Adds an integer MaintenanceType column to LampData when the table does not have one yet. The
 * connection from DbaConnectionScope serves both the column check and the ALTER TABLE.
 */
using System;
using System.Linq;
using Structure;

namespace Structure.FixTools
{
    class MaintenanceTypeFixer : IIssueFixer
    {
        private DBA _dba;

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dba = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                // IsColumnExistsWithinTable reads _dba, so the field must be set before the check
                // runs.
                _dba = dba.Dba;
                // Only a missing column is added, so a repeated run issues no ALTER TABLE.
                if (!IsMaintainanceTypeColumnExists())
                {
                    var sqlCommand = @"ALTER TABLE LampData ADD COLUMN `MaintenanceType` INTEGER";
                    dba.Dba.ExecuteDBNonQuery(sqlCommand, null, false);
                }

            }
        }

        public bool UpdateRequired()
        {
            //Col MaintananceType was first added with newer version
            var greaterThanOlder = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
            return greaterThanOlder;
        }
        private bool IsMaintainanceTypeColumnExists() => IsColumnExistsWithinTable("MaintenanceType");

        private bool IsColumnExistsWithinTable(string columnName)
        {
            // Only the column names of the result are read; its rows are ignored.
            const string sqlQuery = @"SELECT TOP 1 * FROM LampData";
            var dataTable = _dba.ExecuteDBQuery(sqlQuery, null, false);
            return dataTable.Columns.Contains(columnName);
        }

    }
}
