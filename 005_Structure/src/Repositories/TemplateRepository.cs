using System;
using System.Collections.Generic;
using System.Data;
using Dial.Data.OleDatabases;
using Structure.Configuration;

namespace Structure.Repositories
{
    /// <summary>
    /// Repository for template nodes. A template is a Node row of type Template plus its info
    /// links, language-dependent info links and node links to its sub nodes.
    /// </summary>
    internal class TemplateRepository : DataRepository
    {
        #region constructor

        public TemplateRepository(DBI.DBI dbi)
            : base(dbi)
        {
        }

        #endregion

        #region public

        /// <summary>
        /// Saves the template.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public int SaveTemplate(Template template, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            // An ID of -1 marks a template that has no Node row yet. It is replaced here by the ID
            // that CreateNewNode returns, so a second save goes down the update branch.
            if (template.ID == -1)//save new node
            {
                // A subtype of 0 is treated as unset and is stored as 27, so a new template never
                // gets subtype 0.
                if (template.NodeSubType == 0)
                {
                    template.NodeSubType = 27;
                }
                template.ID = sr.CreateNewNode((int)StructureEnums.NodeTypes.Template, template.NodeSubType, string.Empty, transaction);

                sr.SaveInformationList(template, transaction);
                sr.SaveLangDepInfoList(template, transaction);

                foreach (Node node in template.SubNodes)
                {
                    sr.CreateLinkIfNotExists(template.ID, StructureEnums.TableNames.NODE, node.Id, StructureEnums.TableNames.NODE);
                }

                // Only new templates are linked under node 3. The update branch deletes only the
                // template's own node links, so this parent link is kept.
                sr.CreateLinkIfNotExists(3, StructureEnums.TableNames.NODE, template.ID, StructureEnums.TableNames.NODE);//link the new template to its root
            }
            else
            {
                // Updates rebuild everything: all info, language-dependent and node links are
                // removed and then written again from the template. Sub nodes removed from the
                // list therefore lose their link.
                sr.DeleteAllInfoLinks(template.ID, transaction);
                sr.DeleteAllLangDepInfoLinks(template.ID, transaction);
                sr.DeleteAllNodeLinks(template.ID, transaction);

                sr.SaveInformationList(template, transaction);
                sr.SaveLangDepInfoList(template, transaction);
                foreach (Node node in template.SubNodes)
                {
                    sr.CreateLinkIfNotExists(template.ID, StructureEnums.TableNames.NODE, node.Id, StructureEnums.TableNames.NODE);
                }
            }
            // For a new template this is the freshly created node ID.
            return template.ID;

        }
        /// <summary>
        /// Deletes the template.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        public void DeleteTemplate(int nodeID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            sr.DeleteAllInfoLinks(nodeID, transaction);//delete all tblInfoLink entries
            sr.DeleteAllLangDepInfoLinks(nodeID, transaction);//delete all tblLangDepInfoLink entries
            sr.DeleteAllNodeLinks(nodeID, transaction);//delete all tblNodeLink entries
            // DeleteAllNodeLinks removes the links that start at this node, while this call
            // removes the link toward it. Both run before DeleteNode so no link is left pointing
            // at a deleted node.
            sr.DeleteNodeLinks(nodeID, transaction);//Delete the link toward the actual node
            sr.DeleteNode(nodeID, transaction);//delete the template
        }
        /// <summary>
        /// Gets the template.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public Template GetTemplate(int nodeID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            // An empty Template is returned when the node is not a template, so callers must check
            // the ID rather than expect null.
            Template template = new Template();
            if (sr.GetNodeTypeId(nodeID, transaction) == (int)StructureEnums.NodeTypes.Template)
            {
                template.ID = nodeID;
                template.NodeSubType = sr.GetNodeSubTypeId(nodeID, transaction);
                template.Infos = sr.GetInformationList(nodeID, transaction);
                template.LangDepInfos = sr.GetLanguageDependentInformationList(nodeID, (int)StructureEnums.NodeDetailLevels.ExclusivelyAllocated, transaction);//get all language dependent infos regarding the template
                template.SubNodes = sr.GetSubNodes(nodeID, transaction);//get all subnode(linked structures)
            }
            return template;
        }
        /// <summary>
        /// Gets the template list.
        /// </summary>
        /// <param name="nodeSubType">Type of the node sub.</param>
        /// <param name="transaction">if set to <c>true</c> [transaction].</param>
        /// <returns></returns>
        public List<Template> GetTemplateList(int nodeSubType, bool transaction)
        {
            List<Template> templates = new List<Template>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parColl = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parNodeTypeId = new OleDatabaseCommandParameter("NodeTypeID", System.Data.OleDb.OleDbType.Integer, (int)StructureEnums.NodeTypes.Template);
            OleDatabaseCommandParameter parNodeSubTypeId = new OleDatabaseCommandParameter("NodeSubTypeID", System.Data.OleDb.OleDbType.Integer, nodeSubType);
            ///!Do not change the order!
            parColl.Add(parNodeTypeId);
            // The parameters are bound by position, so they must be added in the order they appear
            // in the query text.
            parColl.Add(parNodeSubTypeId);
            DataTable dt = ExecuteDBQuery("SELECT Node.ID FROM Node\r\n            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:]", parColl, transaction);
            foreach (DataRow dr in dt.Rows)
            {
                int tempID = Convert.ToInt32(dr["ID"]);
                // Each template is loaded with its own queries, which makes this one round of
                // lookups per returned row.
                templates.Add(GetTemplate(tempID, transaction));
            }
            return templates;
        }
        #endregion

    }
}
