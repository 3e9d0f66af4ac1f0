/*
 * Splits lamp geometries that are shared by more than one parent node, giving each parent after
 * the first its own copy. FixIssue queries parent-node and lamp-geometry pairs for lamp data with
 * IsAbsolutePhotometry = 1 and groups them by lamp geometry. Each group with more than one parent
 * goes to FixMultipleFakeLamp on the same open DBA. Errors are collected in _errors instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class MultipleUsedFakelampFixer : IIssueFixer
    {
        private readonly List< ErrorItem> _errors;
        private string _pathToDatabase;

        public MultipleUsedFakelampFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            _pathToDatabase = pathToDatabaseToUpdate;
            var dbAccess = new DBA(_pathToDatabase, false);

            try
            {
                dbAccess.OpenDBConnection();

                // Joins Node, NodeLink, Link and LampData, filters on the fixed type values shown,
                // and orders rows by Link.ParentID, which is returned as LampGeometry.
                const string queryFakelampsWithParentNodes =
                    "SELECT Node.ID AS ParentGeometry, Link.ParentID AS LampGeometry " +
                    "FROM Node INNER JOIN (NodeLink INNER JOIN (LampData INNER JOIN Link ON LampData.ID = Link.ChildID) ON NodeLink.ChildID = Link.ParentID) ON Node.ID = NodeLink.ParentID " +
                    "WHERE (((Link.ChildTableNameID)=12) AND ((LampData.IsAbsolutePhotometry)=1) AND ((Node.NodeTypeID)=2) AND ((Node.NodeSubTypeID)=0)) " +
                    "ORDER BY Link.ParentID;";

                using (var fakelampsWithParentNodes = dbAccess.ExecuteDBQuery(queryFakelampsWithParentNodes, null, false))
                {
                    // Example: three rows with LampGeometry 50 and parents 7, 8 and 9 form one
                    // group that gets fixed, while geometries with a single parent are left alone.
                    fakelampsWithParentNodes.Rows.Cast<DataRow>().GroupBy(row => row["LampGeometry"])
                        .Where(group => group.Count() > 1).ToList().ForEach(rows => FixMultipleFakeLamp(rows, dbAccess));
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in MultipleUsedFakelampFixer."));
            }
            finally
            {
                if (dbAccess.State == ConnectionState.Open)
                {
                    dbAccess.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger("3.7.99.9", Helper.LastOpenendWithDmsVersion) &&
                !Helper.IsSecondVersionBigger("3.8.1.0", Helper.LastOpenendWithDmsVersion);
        }

        private void FixMultipleFakeLamp(IGrouping<object, DataRow> fakeLampsWithParentNodes, DBA dba)
        {
            // The key is unboxed with a direct int cast, so the LampGeometry column must hold
            // Int32 values.
            var lampGeometryId = (int)fakeLampsWithParentNodes.Key;
            var nodeIdsOfFakeLamps = fakeLampsWithParentNodes.ToList().Select(row => int.Parse(row["ParentGeometry"].ToString()));

            try
            {
                var lampGeometryToDuplicate = dba.GetLampUsingFileCache(lampGeometryId, 0, false);
                // Skip(1) leaves the first parent on the original geometry; for parents 7, 8 and 9
                // of geometry 50, nodes 8 and 9 each get a new copy.
                foreach (var originalNodeId in nodeIdsOfFakeLamps.Skip(1))
                {
                    var newLampId = -1;

                    try
                    {
                        // SaveLamp runs before BeginTransaction, so the copy is saved outside the
                        // transaction; the catch deletes it by ID when newLampId is above 0.
                        newLampId = dba.SaveLamp(lampGeometryToDuplicate, true);

                        dba.BeginTransaction();
                        // Inside the transaction the node's link to the shared geometry is removed
                        // and a link to the new copy is created.
                        dba.DeleteLink(originalNodeId, lampGeometryId, StructureEnums.TableNames.Node, true);
                        dba.CreateLink(originalNodeId, StructureEnums.TableNames.Node, newLampId, StructureEnums.TableNames.Node);
                        dba.EndTransaction();
                    }
                    catch (Exception ex)
                    {
                        // A failure affects only this parent, and the loop continues with the next
                        // one.
                        var exceptionMessage = "Exception in MultipleUsedFakelampFixer. Could not fix LampNode " + lampGeometryToDuplicate.ID;
                        _errors.Add(new ErrorItem(ex, exceptionMessage));
                        dba.RollBackTransaction();

                        if (newLampId > 0)
                        {
                            dba.DeleteLamp(newLampId, true, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when loading the geometry fails or an error escapes the inner catch, and
                // the rest of the group is then skipped.
                _errors.Add(new ErrorItem(ex, "Exception occured in MultipleUsedFakelampFixer. While transaction."));
            }
        }
    }
}
