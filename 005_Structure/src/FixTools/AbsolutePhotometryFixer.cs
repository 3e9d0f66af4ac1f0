/*
 * Moves language-dependent info links from nodes onto the node's lamp. FixIssue checks that the
 * database file exists and that UpdateRequired holds, then opens one DBA connection and queries
 * the node and info pairs that match the join below. For each pair whose node has a single lamp
 * with absolute photometry, it links the info to the lamp and unlinks it from the node, inside a
 * transaction of its own. Failures go to the shared error list rather than being thrown, and the
 * connection is closed at the end if it is still open.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Structure.LumSearchDataAccess;

namespace Structure.FixTools
{
    class AbsolutePhotometryFixer : IIssueFixer
    {
        /// <summary>
        /// Caller-owned list: exceptions are appended here instead of propagating, so the caller
        /// inspects it after FixIssue returns.
        /// </summary>
        private readonly List<ErrorItem> _errors;
        private string _pathToDatabase;
        public AbsolutePhotometryFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // A null, empty or nonexistent path ends the fix silently, with nothing added to the
            // error list.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }
            _pathToDatabase = pathToDatabaseToUpdate;
            if (!UpdateRequired())
            {
                return;
            }
            var dba = new DBA(_pathToDatabase, false);
            try
            {
                dba.OpenDBConnection();

                // Each result row pairs a node ID (ParentID) with one linked LanguageDependentInfo
                // ID (ChildID), so a node with several matching infos appears in several rows.
                string query = "SELECT LanguageDependentInfoLink.ParentID, LanguageDependentInfoLink.ChildID FROM LanguageDependentInfo INNER JOIN (Node INNER JOIN LanguageDependentInfoLink ON Node.ID = LanguageDependentInfoLink.ParentID) ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID WHERE (((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=1) AND ((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfo.LanguageDependentInfoTypeID)=7));";
                using (var nodes = dba.ExecuteDBQuery(query, null, false))
                {

                    foreach (DataRow row in nodes.Rows)
                    {
                        var parentId = (int) row["ParentID"];
                        var childId = (int) row["ChildID"];

                        var lamps = dba.GetEquipmentLamps(parentId, false);
                        // A node with zero lamps or with two or more lamps keeps its link, as does
                        // one whose single lamp lacks absolute photometry.
                        if (lamps.Count != 1 || !lamps[0].LampData.IsAbsolutePhotometry) continue;

                        try
                        {
                            // The lamp link is created before the node link is deleted, so if
                            // either step throws, the rollback leaves the original link in place
                            // and the loop moves on to the next row.
                            dba.BeginTransaction();
                            dba.CreateLink(lamps[0].ID, StructureEnums.TableNames.Node, childId,
                                StructureEnums.TableNames.LanguageDependentInfo, 0, true);
                            dba.DeleteLink(parentId, StructureEnums.TableNames.Node, childId,
                                StructureEnums.TableNames.LanguageDependentInfo, true);
                            dba.EndTransaction();

                        }
                        catch (System.Exception e)
                        {
                            _errors.Add(new ErrorItem(e,
                                "Exception occured in AbsolutePhotometryFixer. While transaction."));
                            dba.RollBackTransaction();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                _errors.Add(new ErrorItem(e,"Exception occured in AbsolutePhotometryFixer."));
            }
            finally
            {
                // The connection is closed only when it is open, because OpenDBConnection may have
                // thrown before a connection existed.
                if (dba.State == ConnectionState.Open)
                {
                    dba.CloseDBConnection();
                }
            }
        }

        public bool UpdateRequired()
        {
            // Fix released with 3.7.99.10 - write after
            // InternalTestVersion - 3.7.99.10
            return Helper.IsSecondVersionBigger("3.7.99.9", Helper.LastOpenendWithDmsVersion) 
                && !Helper.IsSecondVersionBigger("3.8.1.0", Helper.LastOpenendWithDmsVersion);
        }
    }
}
