/*
 * Copies rows that the target database lacks in four attribute tables (DA_Category, DA_Section,
 * DA_Type, DA_SectionNodes) from a template database. The copy runs inside one transaction on the
 * target. Both connections are opened and closed by connection scopes.
 */
using Data;
using Dial.Data;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    class CreateAttributeEntries : DbSetSyncFixer
    {
        private readonly string _pathToTemplateDatabase;

        public CreateAttributeEntries(string pathToTemplateDatabase)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
        }

        public override void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var targetDatabase = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            using (var templateDatabase = new DbaConnectionScope(new DBA(_pathToTemplateDatabase)))
            {
                // If a sync call throws, EndTransaction is skipped, and the scopes still close
                // both connections.
                targetDatabase.Dba.BeginTransaction();
                SyncTableIfDbSetsAreMissing(targetDatabase.Dba, templateDatabase.Dba, "DA_Category", new[] { "ID", "Name", "SectionId" });
                SyncTableIfDbSetsAreMissing(targetDatabase.Dba, templateDatabase.Dba, "DA_Section", new[] { "ID", "Name", "NodeType", "NodeSubType" });
                SyncTableIfDbSetsAreMissing(targetDatabase.Dba, templateDatabase.Dba, "DA_Type", new[] { "ID", "Name" });
                // The id column here is SectionId rather than ID, so the base class never
                // generates a new ID for these rows. Existence is checked on all three columns.
                SyncTableIfDbSetsAreMissing(targetDatabase.Dba, templateDatabase.Dba, "DA_SectionNodes", "SectionId", new[] { "SectionId", "NodeTypeId", "NodeSubTypeId" });
                targetDatabase.Dba.EndTransaction();
            }
        }

        public override bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
        }
    }
}
