namespace Structure.FixTools
{
    /// <summary>
    /// Changes LanguageDependentInformationType for DCs controllability.
    /// </summary>
    internal class DcControllabilityFixer : IIssueFixer
    {
        /// <summary>
        /// Performs the fix.
        /// </summary>
        /// <param name="pathToDatabaseToUpdate">Database to update.</param>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var productDba = new DBA(pathToDatabaseToUpdate, false);
            try
            {
                productDba.OpenDBConnection();
                // Changes one fixed LanguageDependentInfo row, ID 135 for language 1041, to type
                // 10.
                const string sql = "UPDATE LanguageDependentInfo SET LanguageDependentInfoTypeID = 10 WHERE ID = 135    AND LanguageID = 1041";
                productDba.ExecuteDBNonQuery(sql);
            }
            finally
            {
                productDba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Determines, if update is required.
        /// </summary>
        /// <returns>True, if update is required, else false.</returns>
        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger("3.8.6.1", Helper.LastOpenendWithDmsVersion);
        }
    }
}
