/*
 * For each parent that has an information record of type 32 but none of type 69, adds a type 69
 * record derived from the type 32 value and links it to that parent. GetCurrentInfoFromDbs loads
 * all type 32 and type 69 records together with their parent IDs from InformationLink.
 * ConvertOverrideInfosToNewEnumInfos groups those rows by parent and writes the new records.
 * Parents that already have a type 69 record are skipped, so a second run adds nothing.
 */
using System.Data;
using System.Linq;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class OverrideModelGeometryEnumFixer : IIssueFixer
    {
        #region Implementation of IIssueFixer

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dba = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                var dt = GetCurrentInfoFromDbs(dba.Dba);
                ConvertOverrideInfosToNewEnumInfos(dba.Dba, dt);
            }
        }

        public bool UpdateRequired()
        {
            //new Override model enum was first added with newer version
            var greaterThanOlder = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.1");
            return greaterThanOlder;
        }
        #endregion

        private DataTable GetCurrentInfoFromDbs(DBA dba)
        {
            // Returns one row per record and link, so a record linked under several parents
            // appears once for each parent.
            var strSql = "SELECT Info.Id, InfoLink.ParentId, Info.NumericContent, Info.InformationTypeID " +
                         "FROM Information AS Info " +
                         "INNER JOIN InformationLink AS InfoLink ON Info.Id = InfoLink.ChildId " +
                         "WHERE Info.InformationTypeID = 32 OR Info.InformationTypeID = 69";
            var dt = dba.ExecuteDBQuery(strSql, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(), false);
            return dt;
        }

        private void ConvertOverrideInfosToNewEnumInfos(DBA dba, DataTable dt)
        {
            const int oldEnumInfoTypeId = 32;
            const int newEnumInfoTypeId = 69;

            var rowsGroupedByParentId = dt.Rows.Cast<DataRow>()
                .GroupBy(row => row.Field<int>("ParentId"));

            foreach (var rowGroup in rowsGroupedByParentId)
            {
                var infoTypeIds = rowGroup.Select(row => row.Field<int>("InformationTypeID"));

                // When a parent has more than one type 32 row, the first one decides the new
                // value. A parent with only type 69, or with both types, is skipped.
                var rowWithOldEnum = rowGroup.FirstOrDefault(row => row.Field<int>("InformationTypeID") == oldEnumInfoTypeId);
                var alreadyHasNewEnum = infoTypeIds.Contains(newEnumInfoTypeId);
                if (rowWithOldEnum == null || alreadyHasNewEnum)
                    continue;

                var parentId = rowGroup.Key;
                var numericValOfOldEnum = rowWithOldEnum.Field<double>("NumericContent");
                // NumericContent 0.0 maps to OverrideModelGeometryAttachment; any other value, for
                // example 1.0, maps to OverrideModelGeometrySleeve.
                var newEnumMountingMemberVal = numericValOfOldEnum.Equals(0.0)
                    ? StructureEnums.OverrideModelGeometryEnum.OverrideModelGeometryAttachment
                    : StructureEnums.OverrideModelGeometryEnum.OverrideModelGeometrySleeve;

                // A fresh ID is fetched for each new record, after any record from an earlier pass
                // of the loop has already been saved.
                var newInformationId = dba.GetNextFreeID(StructureEnums.TableNames.Information.ToString(), false);

                var newInformation = new Information
                {
                    ID = newInformationId,
                    InformationTypeID = newEnumInfoTypeId,
                    NumericContent = (int)newEnumMountingMemberVal,
                    Content = string.Empty,
                };

                dba.SaveInformation(newInformation, false);
                // Links the new record under the parent, with the parent given as a GeometryCombi
                // and the child as Information.
                dba.CreateLink(parentId, StructureEnums.TableNames.GeometryCombi, newInformation.ID, StructureEnums.TableNames.Information);
            }
        }
    }
}
