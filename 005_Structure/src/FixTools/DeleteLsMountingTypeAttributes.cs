/*
 * Deletes every LS_AttributeValues row belonging to attributes in groups whose InternalName is
 * "MountingType". It looks up the group rows, collects their attribute IDs, and then issues one
 * delete per attribute ID. The groups and attributes themselves are kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Data;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    class DeleteLsMountingTypeAttributes : IIssueFixer
    {
         public void FixIssue(string pathToDatabaseToUpdate)
        {
            DBA productDatabaseAccess = new DBA(pathToDatabaseToUpdate);
            productDatabaseAccess.OpenDBConnection();

            DataTable attributeGrpTable = GetAttributeGroupID(productDatabaseAccess, "MountingType");
            List<int> ls_Attributes = GetLS_Attributes(attributeGrpTable, productDatabaseAccess);

            try
            {
                foreach (int id in ls_Attributes)
                {
                    // The ID is an int read from the database, so it is interpolated directly into
                    // the statement.
                    string deleteQuery = $"DELETE FROM LS_AttributeValues WHERE AttributeID = {id};";
                    productDatabaseAccess.ExecuteDBNonQuery(deleteQuery, null, true);
                }
            }
            finally
            {
                productDatabaseAccess.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.5.1");
        }

        /// <summary>
        /// Returns all matching group rows rather than a single ID, so several groups with that
        /// InternalName are all processed.
        /// </summary>
        private DataTable GetAttributeGroupID(DBA dba, string groupName)
        {   
            DataTable dataTable;
            using (DbaConnectionScope dbaConnectionScope = new DbaConnectionScope(dba))
            {
                string queryString = "SELECT AttributeGroupID FROM LS_AttributeGroup WHERE InternalName = [InternalName:];";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, groupName));
                dataTable = dbaConnectionScope.Dba.ExecuteDBQuery(queryString, parameters, false);
            }

            return dataTable;

        }

        /// <summary>
        /// Runs one attribute query per group row. Any exception is written to the console and
        /// swallowed, so the IDs collected before the failure are still returned and deleted.
        /// </summary>
        private List<int> GetLS_Attributes(DataTable attributeGroupId, DBA productDatabaseAccess)
        {
            var attributesValueList = new List<int>();

            using (DbaConnectionScope dbaConnectionScope = new DbaConnectionScope(productDatabaseAccess))
            {
                try
                {
                    foreach (DataRow row in attributeGroupId.Rows)
                    {
                        string queryString = $"SELECT AttributeID FROM LS_Attribute WHERE AttributeGroupId = {row["AttributeGroupId"]};";
                        var dataTable = dbaConnectionScope.Dba.ExecuteDBQuery(queryString, null, false);

                        // Cast<int> throws if AttributeID is not an int, for example DBNull, and
                        // that exception lands in the catch below.
                        var valueList = dataTable.Rows.OfType<DataRow>().Select(row1 => row1["AttributeID"]).Cast<int>().ToList();
                        attributesValueList.AddRange(valueList);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            return attributesValueList;
        }
    }
}
