/*
 * Caps at 1 a numeric Information value for absolute-photometry lamps. For each LampData row
 * flagged absolute, it finds the type-4 Information record on an equipment node that shares a
 * parent node with the lamp's node, and sets that value to 1 if it is greater than 1. An exception
 * stops the loop and is added to the shared error list, and the connection is closed in the
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    class CorrectNoLampsForAbsoluteLuminaires : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        public CorrectNoLampsForAbsoluteLuminaires(List<ErrorItem> errors)
        {
            _errors = errors;
        }
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);
            dba.OpenDBConnection();
            try
            {
                var lampsQuery = "SELECT ID, Load, Flux, IsAbsolutePhotometry FROM LampData WHERE IsAbsolutePhotometry = 1;";
                var lampsTable = dba.ExecuteDBQuery(lampsQuery);
                foreach (DataRow row in lampsTable.Rows)
                {
                    // Every absolute lamp is checked, whatever its Load or Flux, unlike the
                    // lamp-power fixer.
                    CorrectNumberOfLamps(dba, Convert.ToInt32(row["ID"]));
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Error during correction of number lamps for absolute luminaires"));
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            // Uses the same version boundary and argument order as the lamp-power fixer, so both
            // fixers apply to the same databases.
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.6.0");
        }

        private void CorrectNumberOfLamps(DBA dba, int lampDataId)
        {
            // Uses the same join path as the lamp-power lookup, but reads Information type 4 and
            // returns the Information ID so that the record itself can be updated.
            const string query =
                    @"SELECT Information.ID, Information.NumericContent
                                        FROM Information INNER JOIN (InformationLink INNER JOIN ((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node AS LampNode ON Link.ParentID = LampNode.ID) INNER JOIN NodeLink ON LampNode.ID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ParentID) INNER JOIN Node AS EquipNode ON NodeLink_1.ChildID = EquipNode.ID) ON InformationLink.ParentID = EquipNode.ID) ON Information.ID = InformationLink.ChildID
                                        WHERE (((LampData.ID)=[lampDataId:]) AND ((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((EquipNode.NodeTypeID)=1) AND ((EquipNode.NodeSubTypeID)=1) AND ((Information.InformationTypeID)=4));
                                        ";
            var param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>()
            { new OleDatabaseCommandParameter("[lampDataId:]", OleDbType.Integer, lampDataId)};
            var dataTable = dba.ExecuteDBQuery(query, param);

            // Only the first matching row is considered. Example: a value of 3 becomes 1, while
            // values of 1 or 0 stay as they are.
            if (dataTable.Rows.Count > 0 && Convert.ToInt32(dataTable.Rows[0]["NumericContent"]) > 1)
            {
                SetNumberOfLamps(dba, Convert.ToInt32(dataTable.Rows[0]["ID"]));
            }
        }

        private void SetNumberOfLamps(DBA dba, int informationId)
        {
            // The new value is fixed in the SQL, so only the record ID needs a parameter.
            const string query = "UPDATE Information SET NumericContent = 1 WHERE ID = [ID:]";
            var param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>() { new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, informationId) };

            dba.ExecuteDBNonQuery(query, param);

        }
    }
}
