/*
 * Clears ZVEI and UtilityFrequency in each LampData row whose value is exactly two double-quote
 * characters, setting it to an empty string; any other value is left untouched. Both updates run
 * over one connection held by a DbaConnectionScope.
 */
using System.Security.Cryptography.X509Certificates;
using Structure.LumSearchDataAccess;

namespace Structure.FixTools
{
    class CleanLampTableFixer:IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                var sql = "UPDATE LampData SET ZVEI = '' WHERE ZVEI = '\"\"'";
                dbaConnectionScope.Dba.ExecuteDBNonQuery(sql, null, false);
                sql = "UPDATE LampData SET UtilityFrequency = '' WHERE UtilityFrequency = '\"\"'";
                dbaConnectionScope.Dba.ExecuteDBNonQuery(sql, null, false);
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
        }
    }
}
