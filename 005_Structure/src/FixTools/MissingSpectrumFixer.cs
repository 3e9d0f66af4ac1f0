/*
 * Copies missing Spectrum records from a template database into the user's database through the
 * base class's SyncTableIfDbSetsAreMissing, with the user side wrapped in one transaction.
 */
namespace Structure.FixTools
{
    internal class MissingSpectrumFixer : DbSetSyncFixer
    {
        private readonly string _pathToTemplateDatabase;

        public MissingSpectrumFixer(string pathToTemplateDatabase)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
        }

        public override void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dbaUser = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            using (var dbaTemplate = new DbaConnectionScope(new DBA(_pathToTemplateDatabase)))
            {
                dbaUser.Dba.BeginTransaction();
                // Label is passed in the first array, and Label, Content and Type in the second.
                // Both connections are closed when their using blocks end.
                SyncTableIfDbSetsAreMissing(dbaUser.Dba, dbaTemplate.Dba, "Spectrum", new[] { "Label" },
                    new[] { "Label", "Content", "Type" });
                dbaUser.Dba.EndTransaction();
            }
        }
        public override bool UpdateRequired()
        {
            var lms19UsersNotUpdated = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.1");
            return lms19UsersNotUpdated;
        }
    }
}
