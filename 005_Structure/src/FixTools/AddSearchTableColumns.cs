/*
 * Adds the ProductPart and SearchCategory VarChar(255) columns to DA_Attributes when they are
 * missing, over one DBA connection held by a DbaConnectionScope. The _dba field is taken from that
 * scope first, because the existence checks query through it. Each ALTER is guarded by its own
 * check, so running the fix again leaves the table unchanged.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Structure.LumSearchDataAccess;

namespace Structure.FixTools
{
    class AddSearchTableColumns : IIssueFixer
    {
        private DBA _dba;

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var connectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                _dba = connectionScope.Dba;
                if (!IsProductPartColumnExists())
                {
                    const string query = "ALTER TABLE DA_Attributes ADD COLUMN `ProductPart` VarChar(255)";
                    connectionScope.Dba.ExecuteDBNonQuery(query, null, false);
                }
                if (!IsSearchCategoryColumnExists())
                {
                    const string query = "ALTER TABLE DA_Attributes ADD COLUMN `SearchCategory` VarChar(255)";
                    connectionScope.Dba.ExecuteDBNonQuery(query, null, false);
                }
            }
        }

        public bool UpdateRequired()
        {
            // fix released within 3.9.1.0
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
        }

        private bool IsProductPartColumnExists()
        {
            return IsColumnExistsWithinTable("ProductPart");
        }

        private bool IsSearchCategoryColumnExists()
        {
            return IsColumnExistsWithinTable("SearchCategory");
        }

        private bool IsColumnExistsWithinTable(string columnName)
        {
            // Only the column names of the returned table are inspected, not its row.
            using (var table = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM DA_Attributes", null, false))
            {
                return table.Columns.Contains(columnName);
            }
        }
    }
}
