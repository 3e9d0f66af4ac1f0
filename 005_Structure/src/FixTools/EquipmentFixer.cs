/*
 * Finds parent nodes of type 2, subtype 0 that link to several child nodes of the same type, where
 * each child has grandchildren of type 1, subtype 1. It moves those children under a new
 * GeometryCombiOptional record. The query rows are grouped into a map from parent to child IDs,
 * and parents with fewer than two children are skipped. Each remaining parent is rewired in its
 * own transaction, with a warning logged before and an info entry logged after. UpdateRequired
 * limits the fix to a version range set by two Helper.IsSecondVersionBigger calls.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Structure.FixTools
{
    internal class EquipmentFixer : IIssueFixer
    {
        #region Implementation of IIssueFixer

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dba = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                // Each row pairs one parent (LeoGC) with one child (EqGC). The inner joins drop
                // children without a type 1, subtype 1 grandchild, and the rows come ordered by
                // parent ID.
                string sqlString =
                    @"SELECT Node.ID AS LeoGC, Node_1.ID AS EqGC, Count(Node_2.ID) AS Anzahl
                    FROM (((Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS Node_1 ON NodeLink.ChildID = Node_1.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node_1.ID = NodeLink_1.ParentID) INNER JOIN Node AS Node_2 ON NodeLink_1.ChildID = Node_2.ID
                    WHERE (((Node_1.NodeTypeID)=2) AND ((Node_1.NodeSubTypeID)=0) AND ((Node.NodeTypeID)=2) AND ((Node.NodeSubTypeID)=0) AND ((Node_2.NodeTypeID)=1) AND ((Node_2.NodeSubTypeID)=1))
                    GROUP BY Node.ID, Node_1.ID ORDER BY Node.ID;";
                var leoaEqDataTable =
                    dba.Dba.ExecuteDBQuery(sqlString, null, false);

                // Maps each parent ID to its qualifying child IDs. A parent seen for the first
                // time gets a one-element list, and later rows for it append to that list.
                var dictionaryMultiplicateEquipments = new Dictionary<int, List<int>>();
                foreach (DataRow row in leoaEqDataTable.Rows)
                {
                    var leoaGc = System.Convert.ToInt32(row["LeoGC"]);
                    var eqGc = System.Convert.ToInt32(row["EqGC"]);

                    if (!dictionaryMultiplicateEquipments.ContainsKey(leoaGc))
                    {
                        dictionaryMultiplicateEquipments[leoaGc] =
                            new List<int>(new[] {eqGc});
                    }
                    else
                    {
                        dictionaryMultiplicateEquipments[leoaGc].Add(eqGc);
                    }
                }
                foreach (int leoaGc in dictionaryMultiplicateEquipments.Keys)
                {
                    // Example: parent 10 with children 20 and 21 goes on to be rewired, while
                    // parent 11 with only child 30 is left unchanged.
                    if (dictionaryMultiplicateEquipments[leoaGc].Count < 2)
                        continue;

                    // GeometryCombi must be Optional
                    var geometryCombiOptional = new GeometryCombiOptional();
                    dba.Dba.AddLoggingInformation(StructureEnums.LoggingEvent.Warning,
                        Application.ProductVersion,
                        "Example Software",
                        "GeometryCombi " + leoaGc + " has multiple equipments", false);
                    // The transaction is per parent: it starts here and ends after all of that
                    // parent's links have been moved.
                    dba.Dba.BeginTransaction();
                    var geoComId =
                        dba.Dba.SaveGeometryCombiOptional(geometryCombiOptional, true);
                    // The parent is linked to the new record first, then each child is moved under
                    // it. For parent 10, children 20 and 21 and new ID G, the links become 10→G,
                    // G→20 and G→21, and 10→20 and 10→21 are deleted.
                    dba.Dba.CreateLink(leoaGc, StructureEnums.TableNames.GeometryCombi, geoComId,
                        StructureEnums.TableNames.GeometryCombi);
                    foreach (var equipmentId in dictionaryMultiplicateEquipments[leoaGc])
                    {
                        dba.Dba.DeleteLink(leoaGc, equipmentId, StructureEnums.TableNames.GeometryCombi, true);
                        dba.Dba.CreateLink(geoComId, StructureEnums.TableNames.GeometryCombi, equipmentId, StructureEnums.TableNames.GeometryCombi);
                    }
                    dba.Dba.AddLoggingInformation(StructureEnums.LoggingEvent.Info,
                        Application.ProductVersion,
                        "Example Software",
                        "GeometryCombi " + leoaGc + ": equipments are optional now", true);
                    dba.Dba.EndTransaction();
                    
                }
            }
        }

        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.3.9.9")
                && Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.4.0.6");
        }

        #endregion Implementation of IIssueFixer
    }
}
