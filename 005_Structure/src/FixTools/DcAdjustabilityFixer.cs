/*
 * For each distinct article in _ArticleStatus that has a NodeLink row to the
 * FlexibilityForLightColor node, replaces that link with links to the Rotatable and Tiltable
 * nodes. The open connection is passed to the check and to the remap, and it is closed after the
 * loop.
 */
using System.Data.OleDb;
using Data;
using Dial.Data.OleDatabases;
using Structure;
using StructureEnums;
using System;

namespace Structure.FixTools
{
    internal class DcAdjustabilityFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            DBA databaseAccess = new DBA(pathToDatabaseToUpdate);
            databaseAccess.OpenDBConnection();

            // DISTINCT ensures each article is checked and remapped once, even if it has several
            // status rows.
            string queryString = "SELECT DISTINCT ArticleID FROM _ArticleStatus";
            var articles = databaseAccess.ExecuteDBQuery(queryString, null, false);

            foreach (System.Data.DataRow dataRow in articles.Rows)
            {
                int articleNodeId = Convert.ToInt32(dataRow["ArticleID"]);
                // The check looks only for the FlexibilityForLightColor link, so articles without
                // that link are left unchanged.
                if (IsRotatableAndTiltableSet(databaseAccess, articleNodeId))
                {
                    RemapDcAdjustability(databaseAccess, articleNodeId);
                }
            }
            databaseAccess.CloseDBConnection();
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
        }

        /// <summary>
        /// Returns true when NodeLink has at least one row with the article as parent and
        /// FlexibilityForLightColor as child.
        /// </summary>
        private bool IsRotatableAndTiltableSet(DBA productDatabaseAccess, int articleNodeId)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("[ChildID:]",OleDbType.Integer, (int)DC_ArticleTemplateNodes.FlexibilityForLightColor)
            };

            string queryString = "SELECT DISTINCT * FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]";
            System.Data.DataTable dcAdjustability = productDatabaseAccess.ExecuteDBQuery(queryString, parameters, false);

            return dcAdjustability.Rows.Count > 0;
        }

        private void RemapDcAdjustability(DBA dba, int articleNodeId)
        {
            var queryDelete = "DELETE FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]";
            var deleteParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> {
                new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, (int)DC_ArticleTemplateNodes.FlexibilityForLightColor),
		};
            // Removes every matching link row before the two new links are created.
            dba.ExecuteDBNonQuery(queryDelete, deleteParams, false);

            dba.CreateLink(articleNodeId, TableNames.AT_ArticleTemplates, (int)DC_ArticleTemplateNodes.Rotatable, TableNames.AT_ArticleTemplates, 0);
            dba.CreateLink(articleNodeId, TableNames.AT_ArticleTemplates, (int)DC_ArticleTemplateNodes.Tiltable, TableNames.AT_ArticleTemplates, 0);
        }
    }
}
