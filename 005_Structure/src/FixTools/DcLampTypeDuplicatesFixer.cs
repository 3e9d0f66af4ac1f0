/*
 * Merges lamp types whose content text matches case-insensitively, keeping the lowest ID in each
 * group. For each other ID, the steps run in this order: read both parent nodes, drop the
 * duplicate parent's link from node 2, redirect remaining NodeLink references to the kept parent,
 * delete the duplicate parent node and its info links, then delete the duplicate info row. All of
 * this runs on one scoped connection with no transaction.
 */
using Data;
using Dial.Data;
using Dial.Data.OleDatabases;
using Structure;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;

namespace Structure.FixTools
{
    internal class DcLampTypeDuplicatesFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dbaScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                List<LanguageDependentInformation> lampTypeList = dbaScope.Dba.GetLampTypeList(0, false);
                // Holds lower-cased contents already handled, so each group is processed once.
                var handledContents = new HashSet<string>();
                foreach (LanguageDependentInformation information in lampTypeList)
                {
                    // The list is loaded only once, so merged entries still show up. Each group is
                    // processed only for its first member.
                    if (handledContents.Add(information.Content.ToLower()) && lampTypeList.Count(l => l.Content.ToLower().Equals(information.Content.ToLower())) > 1)
                    {
                        // For example, contents "LED" (7), "led" (3) and "Led" (9) form one group
                        // with minimum 3, so 7 and 9 are merged into 3.
                        var items = lampTypeList.Where(l => l.Content.ToLower().Equals(information.Content.ToLower()));
                        // Every other ID of the group is merged into the lowest ID.
                        var minId = items.Select(d => d.ID).Min();
                        // Distinct keeps an ID that appears twice in the list from being merged
                        // twice.
                        foreach (var duplicateId in items.Select(d => d.ID).Where(id => id != minId).Distinct().ToList())
                        {
                            CleanDuplicates(minId, duplicateId, dbaScope.Dba);
                        }
                    }
                }
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
        }

        /// <summary>
        /// Both parent ids are read first because CleanLinkTables deletes the
        /// LanguageDependentInfoLink row that GetParentId reads. The node-2 link is deleted before
        /// MapIds; otherwise it would be redirected and node 2 would gain a second link to the kept
        /// parent.
        /// </summary>
        private void CleanDuplicates(int ldiIdCorrect, int ldiIdToDelete, DBA dba)
        {
            int parentIdToDelete = GetParentId(ldiIdToDelete, dba);
            int parentIdCorrect = GetParentId(ldiIdCorrect, dba);
            DeleteFromNodeLinkTable(parentIdToDelete, dba);
            MapIds(parentIdToDelete, parentIdCorrect, dba);
            CleanLinkTables(parentIdToDelete, dba);
            var dParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            dParams.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, ldiIdToDelete));
            dba.ExecuteDBNonQuery("DELETE FROM LanguageDependentInfo WHERE ID = [ID:]", dParams, false);
        }

        /// <summary>
        /// Returns the ParentID of the first link row whose child is the given id, or 0 when none
        /// exists. Callers then continue using 0 as the id.
        /// </summary>
        private int GetParentId(int id, DBA dba)
        {
            var queryString = "SELECT * FROM LanguageDependentInfoLink WHERE ChildID = [ChildID:]";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, id));
            var resultTable = dba.ExecuteDBQuery(queryString, parameters, false);
            var parentId = 0;
            if (resultTable.Rows.Count > 0)
            {
                parentId = System.Convert.ToInt32(resultTable.Rows[0]["ParentID"]);
            }
            return parentId;
        }

        private void DeleteFromNodeLinkTable(int id, DBA dba)
        {
            var queryDelete = "DELETE FROM NodeLink WHERE ParentID = 2 AND ChildID = [ChildID:]";
            var deleteParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            deleteParams.Add(new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, id));
            dba.ExecuteDBNonQuery(queryDelete, deleteParams, false);
        }

        /// <summary>
        /// Redirects every NodeLink row that points at oldId, whatever its parent.
        /// </summary>
        private void MapIds(int oldId, int newId, DBA dba)
        {
            string upd = "UPDATE NodeLink SET ChildID = [NewID:] WHERE ChildID = [ChildID:]";
            var queryParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            queryParameters.Add(new OleDatabaseCommandParameter("[NewID:]", OleDbType.Integer, newId));
            queryParameters.Add(new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, oldId));
            dba.ExecuteDBNonQuery(upd, queryParameters, false);
        }

        /// <summary>
        /// Deletes the Node row and every LanguageDependentInfoLink row whose parent is that node.
        /// </summary>
        private void CleanLinkTables(int id, DBA dba)
        {
            var dParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            dParams.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, id));
            dba.ExecuteDBNonQuery("DELETE FROM Node WHERE ID = [ID:]", dParams, false);
            dba.ExecuteDBNonQuery("DELETE FROM LanguageDependentInfoLink WHERE ParentID = [ID:]", dParams, false);
        }
    }
}
