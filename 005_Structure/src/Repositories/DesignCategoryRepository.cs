/*
 * Reads design-category nodes from a node/link database with parameterised SQL and turns them into
 * DesignCategory objects, name entries or Item pairs. Queries find category node IDs in one of
 * three ways: as children linked under a parent node, by node subtype, or by a numeric information
 * value. Each found ID is then filled in by GetDesignCategory(nodeID, langID, transaction), which
 * pulls subtype, information and language-dependent information from a StructureRepository
 * obtained through Locator. The transaction flag is passed unchanged to every query and repository
 * call, and GetSearchCriterion builds on GetDesignCategoryList.
 */
using Dial.Data.OleDatabases;
using Structure.Repositories;
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Structure.Repositories
{
    internal class DesignCategoryRepository : DataRepository
    {
        /// <summary>
        /// Hands the DBI instance straight to the DataRepository base; this class keeps no state of
        /// its own.
        /// </summary>
        public DesignCategoryRepository(DBI.DBI dbi) :
            base(dbi)
        {
        }

        /// <summary>
        /// Returns every DesignCategory-type node linked as a child of nodeID, each fully loaded
        /// for langID; yields an empty list when nothing is linked.
        /// </summary>
        public List<DesignCategory> GetDesignCategoryList(int nodeID, int langID, bool transaction)
        {
            // Parameter names match the [Name:] placeholders in the SQL text below.
            var ID = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            var DCNodeTypeID = new OleDatabaseCommandParameter("DCNodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.DesignCategory);

            // query parameters
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(ID);
            parameters.Add(DCNodeTypeID);

            // NodeLink runs from ParentID to ChildID, so only categories hanging under the given
            // node are found; the subtype is not filtered, so categories of every subtype come
            // back.
            const string sql = "SELECT DCNode.ID" + @"
            FROM (Node AS ArticleNode INNER JOIN NodeLink ON ArticleNode.ID = NodeLink.ParentID) INNER JOIN Node AS DCNode ON NodeLink.ChildID = DCNode.ID
            WHERE ArticleNode.ID=[NodeID:] AND DCNode.NodeTypeID=[DCNodeTypeID:]";

            var table = ExecuteDBQuery(sql, parameters, transaction);
            List<DesignCategory> dcList = new List<DesignCategory>();
            int l = table.Rows.Count;
            // Each row costs three more StructureRepository calls, e.g. two linked categories mean
            // one query here plus six loads.
            for (int i = 0; i < l; ++i)
            {
                int dcNodeID = Convert.ToInt32(table.Rows[i]["ID"]);
                DesignCategory dc = GetDesignCategory(dcNodeID, langID, transaction);
                dcList.Add(dc);
            }
            return dcList;
        }

        /// <summary>
        /// Builds a DesignCategory for an already known node ID without checking that the node
        /// exists or is of DesignCategory type; langID only affects the language-dependent list.
        /// </summary>
        public DesignCategory GetDesignCategory(int nodeID, int langID, bool transaction)
        {
            // The StructureRepository is resolved on every call rather than held in a field.
            var repo = Locator.Resolve<StructureRepository>();

            var nST = repo.GetNodeSubTypeId(nodeID, transaction);
            var infos = repo.GetInformationList(nodeID, transaction);
            var ldinfos = repo.GetLanguageDependentInformationList(nodeID, langID, transaction);

            // LinkOnly is left at its default here; only GetSearchCriterion sets it.
            var dc = new DesignCategory() { ID = nodeID, NodeSubType = nST, Infos = infos, LangDepInfos = ldinfos };

            return dc;
        }

        /// <summary>
        /// Finds a category node by subtype dcID whose DialDefined information of the
        /// DesignCategoryDialuxID type has NumericContent equal to dxID, then loads it like the
        /// two-ID overload; returns null when no such node exists.
        /// </summary>
        public DesignCategory GetDesignCategory(int dxID, int dcID, int langID, bool transaction)
        {
            var repo = Locator.Resolve<StructureRepository>();

            var InfoTypeID = new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer, (int)StructureEnums.InformationTypes.DesignCategoryDialuxID);
            var NodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.DesignCategory);
            var NodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, dcID);
            var DialuxID = new OleDatabaseCommandParameter("DXID", OleDbType.Integer, dxID);

            // query parameters
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(InfoTypeID);
            parameters.Add(NodeTypeID);
            parameters.Add(NodeSubTypeID);
            parameters.Add(DialuxID);

            // Information is reached through InformationLink with the node as parent, so the
            // matched value must be linked directly to the category node.
            const string sql = "SELECT Node.ID" + @"
            FROM Information INNER JOIN (Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) ON Information.ID = InformationLink.ChildID
            WHERE Information.DialDefined=1 AND Information.InformationTypeID=[InfoTypeID:] AND Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] 
            AND Information.NumericContent=[DXID:]";
            
            var table = ExecuteDBQuery(sql, parameters, transaction);

            // With several matching nodes the first row wins; the query has no ORDER BY, so which
            // one that is depends on the database.
            if (table.Rows.Count > 0)
            {
                int nID = Convert.ToInt32(table.Rows[0]["ID"]);
                var nST = repo.GetNodeSubTypeId(nID, transaction);
                var infos = repo.GetInformationList(nID, transaction);
                var ldinfos = repo.GetLanguageDependentInformationList(nID, langID, transaction);

                var dc = new DesignCategory() { ID = nID, NodeSubType = nST, Infos = infos, LangDepInfos = ldinfos };

                return dc;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every DesignCategory node of subtype searchCriteriaID, regardless of links, each
        /// loaded through GetDesignCategory for langID.
        /// </summary>
        public List<DesignCategory> GetSearchCriteriaList(int langID, int searchCriteriaID, bool transaction)
        {
            var NodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.DesignCategory);
            var NodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, searchCriteriaID);

            // query parameters
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(NodeTypeID);
            parameters.Add(NodeSubTypeID);

            // No link table is joined, so unlinked category nodes are included as well.
            const string sql = "SELECT Node.ID FROM Node" + @"
            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:]";
            
            var table = ExecuteDBQuery(sql, parameters, transaction);
            List<DesignCategory> dcList = new List<DesignCategory>();
            int l = table.Rows.Count;
            for (int i = 0; i < l; ++i)
            {
                int dcNodeID = Convert.ToInt32(table.Rows[i]["ID"]);
                DesignCategory dc = GetDesignCategory(dcNodeID, langID, transaction);
                dcList.Add(dc);
            }
            return dcList;
        }

        /// <summary>
        /// Returns one name entry per design-category node of subtype designCriterionID, in
        /// language langID, without loading full DesignCategory objects.
        /// </summary>
        public List<LanguageDependentInformation> GetDCList(int langID, int designCriterionID, bool transaction)
        {
            var NodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.DesignCategory);
            var NodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, designCriterionID);
            var InformationTypeID = new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, (int)StructureEnums.InformationTypes.DesignCategoryDialuxID);
            var LDITypeID = new OleDatabaseCommandParameter("LDITypeID", OleDbType.Integer, (int)StructureEnums.LanguageDependentInformationTypes.DesignCategoryName);
            var LangID = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);

            // query parameters
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(NodeTypeID);
            parameters.Add(NodeSubTypeID);
            parameters.Add(InformationTypeID);
            parameters.Add(LDITypeID);
            parameters.Add(LangID);

            // All joins are inner, so a node lacking a linked DialDefined DesignCategoryDialuxID
            // information or a DialDefined name in langID is dropped. A node with two such
            // informations yields two rows and so two entries.
            const string sql = "SELECT Node.ID AS NodeID, Information.ID AS InformationID, Information.Content AS DialuxID, LanguageDependentInfo.ID AS LangDepInfoID, LanguageDependentInfo.Content AS DCName" + @"
            FROM (((Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) INNER JOIN Information ON InformationLink.ChildID = Information.ID) INNER JOIN LanguageDependentInfoLink ON Node.ID = LanguageDependentInfoLink.ParentID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND Information.InformationTypeID=[InformationTypeID:] AND Information.DialDefined=1 AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDITypeID:] AND LanguageDependentInfo.LanguageID=[LangID:]";
            
            var table = ExecuteDBQuery(sql, parameters, transaction);

            List<LanguageDependentInformation> dcList = new List<LanguageDependentInformation>();
            int k = table.Rows.Count;
            for (int i = 0; i < k; ++i)
            {
                int langDepInfoID = Convert.ToInt32(table.Rows[i]["LangDepInfoID"]);
                // The direct cast requires DCName to hold a string; a database NULL would fail
                // here.
                string dcName = (string)table.Rows[i]["DCName"];

                int NodeID = Convert.ToInt32(table.Rows[i]["NodeID"]);
                int NodeSubTypeID_ = designCriterionID;

                // Tag carries the node ID and the requested subtype so a caller can get back to
                // the category node from a name entry.
                int[] tagContent = new int[] { NodeID, NodeSubTypeID_ };

                LanguageDependentInformation ldi = new LanguageDependentInformation();

                ldi.ID = langDepInfoID;
                ldi.Content = dcName;
                ldi.LangID = langID;
                // The type is set from the constant used in the query filter, so it matches what
                // the WHERE clause selected.
                ldi.InformationTypeID = (int)StructureEnums.LanguageDependentInformationTypes.DesignCategoryName;
                ldi.DialDefined = 1;
                ldi.Tag = tagContent;
                dcList.Add(ldi);
            }
            return dcList;
        }

        /// <summary>
        /// Same query as GetDCList, fixed to the MountingPlace subtype, but the result is reduced
        /// to Item pairs.
        /// </summary>
        public List<Item> GetMountingPlaceList(int langID, bool transaction)
        {
            int designCriterionID = (int)StructureEnums.NodeSubTypes.MountingPlace; // DC type id for mounting place

            var NodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.DesignCategory);
            var NodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, designCriterionID);
            var InformationTypeID = new OleDatabaseCommandParameter("InformationTypeID", OleDbType.Integer, (int)StructureEnums.InformationTypes.DesignCategoryDialuxID);
            var LDITypeID = new OleDatabaseCommandParameter("LDITypeID", OleDbType.Integer, (int)StructureEnums.LanguageDependentInformationTypes.DesignCategoryName);
            var LangID = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);

            // query parameters
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(NodeTypeID);
            parameters.Add(NodeSubTypeID);
            parameters.Add(InformationTypeID);
            parameters.Add(LDITypeID);
            parameters.Add(LangID);

            const string sql = "SELECT Node.ID AS NodeID, Information.ID AS InformationID, Information.Content AS DialuxID, LanguageDependentInfo.ID AS LangDepInfoID, LanguageDependentInfo.Content AS DCName" + @"
            FROM (((Node INNER JOIN InformationLink ON Node.ID = InformationLink.ParentID) INNER JOIN Information ON InformationLink.ChildID = Information.ID) INNER JOIN LanguageDependentInfoLink ON Node.ID = LanguageDependentInfoLink.ParentID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND Information.InformationTypeID=[InformationTypeID:] AND Information.DialDefined=1 AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDITypeID:] AND LanguageDependentInfo.LanguageID=[LangID:]";
            
            var table = ExecuteDBQuery(sql, parameters, transaction);

            List<Item> dcList = new List<Item>();
            int k = table.Rows.Count;
            for (int i = 0; i < k; ++i)
            {
                int langDepInfoID = Convert.ToInt32(table.Rows[i]["LangDepInfoID"]);
                string dcName = (string)table.Rows[i]["DCName"];

                int NodeID = Convert.ToInt32(table.Rows[i]["NodeID"]);

                // The Item key is the language-dependent information ID, not the node ID, so
                // callers get the name record's identity.
                dcList.Add(new Item(langDepInfoID, dcName));
            }
            return dcList;
        }

        /// <summary>
        /// Returns the ID of the first LampType design-category node linked under nodeID, or -1
        /// when none is linked.
        /// </summary>
        public int GetLampTypeID(int nodeID, bool transaction)
        {
            var ID = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            var DCNodeTypeID = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.DesignCategory);
            var DCNodeSubTypeID = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)StructureEnums.NodeSubTypes.LampType);

            // query parameters
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(ID);
            parameters.Add(DCNodeTypeID);
            parameters.Add(DCNodeSubTypeID);

            // Unlike GetDesignCategoryList this query also filters on subtype, so only LampType
            // children match.
            const string sql = "SELECT DCNode.ID" + @"
            FROM (Node AS LampNode INNER JOIN NodeLink ON LampNode.ID = NodeLink.ParentID) INNER JOIN Node AS DCNode ON NodeLink.ChildID = DCNode.ID
            WHERE LampNode.ID=[NodeID:] AND DCNode.NodeTypeID=[NodeTypeID:] AND DCNode.NodeSubTypeID=[NodeSubTypeID:]";

            var table = ExecuteDBQuery(sql, parameters, transaction);

            // -1 serves as the not-found result, so callers must test for it before using the
            // value as a node ID.
            int ldID = -1;
            if (table.Rows.Count > 0)
            {
                ldID = Convert.ToInt32(table.Rows[0]["ID"]);
            }
            return ldID;
        }

        /// <summary>
        /// Looks for a search-criterion category whose subtype is named by criterionName and whose
        /// DialuxID information equals criterionValue; returns true and sets category on a match,
        /// otherwise returns false with category null.
        /// </summary>
        public bool GetSearchCriterion(string criterionName, string criterionValue, int langId, bool transaction, out DesignCategory category)
        {
            // Parsing ignores case, but a name that matches no NodeSubTypes member makes
            // Enum.Parse throw instead of returning false.
            var criterion = (StructureEnums.NodeSubTypes) Enum.Parse(typeof (StructureEnums.NodeSubTypes), criterionName, true);
            // The SearchCriteria category-type value is passed as the parent node ID, so the
            // candidates are the design categories linked under that node.
            var searchCriteria = GetDesignCategoryList((int) StructureEnums.CategoryTypes.SearchCriteria, langId, transaction);
            // category must be assigned before any return because it is an out parameter.
            category = null;
            foreach (var designCategory in searchCriteria)
            {
                if (designCategory.NodeSubType == (int) criterion)
                {
                    foreach (var info in designCategory.Infos)
                    {
                        // The value comparison ignores case under the invariant culture, so
                        // criterionValue matching the stored Content text in another case still
                        // counts as a hit.
                        if (info.InformationTypeID == ((int)StructureEnums.InformationTypes.DesignCategoryDialuxID) && info.DialDefined == 1 && String.Equals(info.Content, criterionValue, StringComparison.InvariantCultureIgnoreCase))
                        {
                            category = designCategory;
                            // LinkOnly is set on the freshly loaded object, and the first match in
                            // list order is returned.
                            category.LinkOnly = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Delegates to StructureRepository.DeleteNodeLinkByChildNodeType with parentID and the
        /// DesignCategory node type; the category nodes themselves are not touched here.
        /// </summary>
        public void DeleteAllDesignCategorieLinks(int parentID, bool transaction)
        {
            var repo = Locator.Resolve<StructureRepository>();
            repo.DeleteNodeLinkByChildNodeType(parentID, (int)StructureEnums.NodeTypes.DesignCategory, transaction);
        }
    }
}
