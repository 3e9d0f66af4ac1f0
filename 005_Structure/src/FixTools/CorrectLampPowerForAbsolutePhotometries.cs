/*
 * Repairs the Load of absolute-photometry lamp records whose Load equals their Flux. The new value
 * is a positive one taken from a type-5 Information record on an equipment node that shares a
 * parent node with the lamp's node. The lamp list is read once, then each lamp is looked up and
 * updated when needed. The first exception stops the loop and is added to the shared error list,
 * and the connection is closed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    class CorrectLampPowerForAbsolutePhotometries : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        public CorrectLampPowerForAbsolutePhotometries(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);
            // Opening happens before the try block, so a failure here reaches the caller instead
            // of the error list.
            dba.OpenDBConnection();
            try
            {
                var lampsQuery = "SELECT ID, Load, Flux, IsAbsolutePhotometry FROM LampData WHERE IsAbsolutePhotometry = 1;";
                var lampsTable = dba.ExecuteDBQuery(lampsQuery);
                foreach (DataRow row in lampsTable.Rows)
                {
                    // we only want to fix lamps with faulty values
                    if (Convert.ToInt32(row["Load"]) == Convert.ToInt32(row["Flux"]))
                    {
                        var equipmentLoad = GetEquipmentLoad(dba, Convert.ToInt32(row["ID"]));
                        // Example: Load and Flux are both 1000 and the equipment value is 36, so
                        // Load becomes 36. A result of -1 (no record), a result of 0, or a result
                        // equal to Load leaves the row unchanged.
                        if (Convert.ToInt32(row["Load"]) != equipmentLoad && equipmentLoad > 0)
                        {
                            SetCorrectLampLoad(dba, Convert.ToInt32(row["ID"]), equipmentLoad);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Error during correction of lamp power for absolute Leos"));
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.6.0");
        }

        private int GetEquipmentLoad(DBA dba, int lampDataId)
        {
            // Walks from the lamp data through its lamp node (type 1, subtype 2) up to the parent
            // node, then down to sibling equipment nodes (type 1, subtype 1) and their linked
            // Information.
            const string query =
                    @"SELECT LampData.ID, EquipNode.ID, LampNode.ID, Information.NumericContent
                                        FROM Information INNER JOIN (InformationLink INNER JOIN ((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node AS LampNode ON Link.ParentID = LampNode.ID) INNER JOIN NodeLink ON LampNode.ID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ParentID) INNER JOIN Node AS EquipNode ON NodeLink_1.ChildID = EquipNode.ID) ON InformationLink.ParentID = EquipNode.ID) ON Information.ID = InformationLink.ChildID
                                        WHERE (((LampData.ID)=[lampDataId:]) AND ((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((EquipNode.NodeTypeID)=1) AND ((EquipNode.NodeSubTypeID)=1) AND ((Information.InformationTypeID)=5));
                                        ";
            var param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>()
            {
                new OleDatabaseCommandParameter("[lampDataId:]", OleDbType.Integer, lampDataId)};
            var dataTable = dba.ExecuteDBQuery(query, param);

            if (dataTable.Rows.Count > 0)
            {
                // When several equipment records match, only the first row returned is used. A
                // null NumericContent makes the conversion throw, which ends the whole run in the
                // catch block.
                return Convert.ToInt32(dataTable.Rows[0]["NumericContent"]);
            }

            // -1 marks that no record was found. The caller's greater-than-zero test rejects it,
            // along with zero.
            return -1;
        }

        private void SetCorrectLampLoad(DBA dba, int lampDataId, int equipmentLoad)
        {
            const string query = "UPDATE LampData SET Load = [load:] WHERE ID = [lampDataID:]";
            var param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>()
            {
                new OleDatabaseCommandParameter("[load:]", OleDbType.Integer, equipmentLoad),
                new OleDatabaseCommandParameter("[lampDataID:]", OleDbType.Integer, lampDataId)};

            dba.ExecuteDBNonQuery(query, param);
        }
    }
}
