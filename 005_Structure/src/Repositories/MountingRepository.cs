/*
 * Stores and loads mounting data for a node tree in an OLE DB database. It covers single
 * mountings, which are nodes linked to a MountingInformation row, and groups of mountings stored
 * as MountingOptionals nodes. It also covers the MountingTypeMapping catalogue, which ties a
 * mapping ID and a DialDefined value to a language-dependent name and a DialuxID. Node creation,
 * links, info lists and ID allocation go through a StructureRepository fetched from Locator in
 * each method, while SQL runs through the inherited ExecuteDBQuery and ExecuteDBNonQuery. Saving
 * and loading are nested: a group saves or loads each of its mountings through the single-mounting
 * methods, and a loaded mounting then looks up its Dialux type. Every method passes its
 * transaction flag on to these calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// Holds no state of its own besides what the base class keeps from the constructor. Each call
    /// builds a fresh parameter collection, and every query names its values as [Name:]
    /// placeholders matching the parameter names added.
    /// </summary>
    internal class MountingRepository : DataRepository
    {
        #region Constructors

        public MountingRepository(DBI.DBI dbi) : base(dbi) { }

        #endregion

        #region Methods

        #region MountingOptionals

        /// <summary>
        /// Returns the IDs of all MountingTypeMapping rows whose LanguageDependentInfoID equals
        /// langDepInfoId, or an empty list when none match. The direct (int) unboxing needs the ID
        /// column to come back as a 32-bit integer; any other stored type, or DBNull, throws
        /// InvalidCastException.
        /// </summary>
        public List<int> GetMountingTypeIDs(int langDepInfoId, bool transaction)
        {

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LDIID", OleDbType.Integer, langDepInfoId));

            var dt = ExecuteDBQuery("SELECT MountingTypeMapping.ID\r\n" +
                                    "            FROM MountingTypeMapping\r\n" +
                                    "            WHERE MountingTypeMapping.LanguageDependentInfoID=[LDIID:]", parameters, transaction);

            return (dt.Rows.Cast<DataRow>().Select(row => (int) row["ID"])).ToList();
        }


        /// <summary>
        /// A new group is created as a MountingOptionals node, and an existing one is rebuilt in
        /// place. In both cases every mounting in the list is saved first, through SaveMounting,
        /// which inserts or updates it, and is then linked to the group node. The loop index i is
        /// passed with each link. The group ID is returned, and for a new group it is also written
        /// to mountOpt.ID.
        /// </summary>
        public int SaveMountingOptionals(MountingOptional mountOpt, bool transaction)
        {
            var repo = Locator.Resolve<StructureRepository>();

            // -1 marks a group that has not been saved yet. The new node ID is written back to
            // mountOpt.ID before its infos and names are linked to it.
            if (mountOpt.ID == -1)
            {
                // The returned node ID becomes the parent for every link in the loop below.
                var mountOptNodeID = repo.CreateNewNode((int) StructureEnums.NodeTypes.MountingOptionals, 0, String.Empty,
                    transaction);
                mountOpt.ID = mountOptNodeID;
                for (int i = 0; i < mountOpt.Mountings.Count; i++)
                {
                    var mountNodeId = this.SaveMounting(mountOpt.Mountings[i], transaction);
                    repo.CreateLinkIfNotExists(mountOptNodeID, TableNames.Node, mountNodeId, TableNames.Node, i, transaction);
                }
                repo.SaveInformationList(mountOpt, transaction);
                repo.SaveLangDepInfoList(mountOpt, transaction);
                return mountOptNodeID;
            }
            else //update
            {
                // The group's node links are cleared and then rebuilt from the current Mountings
                // list. This way a mounting dropped from the list is no longer linked, and the
                // index passed with each link follows the list's present order.
                repo.DeleteAllNodeLinks(mountOpt.ID, transaction);
                for (int i = 0; i < mountOpt.Mountings.Count; i++)
                {
                    var mountNodeId = this.SaveMounting(mountOpt.Mountings[i], transaction);
                    repo.CreateLinkIfNotExists(mountOpt.ID, TableNames.Node, mountNodeId, TableNames.Node, i, transaction);
                }
                // Info and language-dependent info links are removed before the lists are saved
                // again, so the saved lists replace the old ones rather than adding to them.
                repo.DeleteAllInfoLinks(mountOpt.ID, transaction);
                repo.DeleteAllLangDepInfoLinks(mountOpt.ID, transaction);
                repo.SaveInformationList(mountOpt, transaction);
                repo.SaveLangDepInfoList(mountOpt, transaction);

                return mountOpt.ID;
            }

        }

        #endregion

        #region Mounting

        /// <summary>
        /// Inserts or updates one mounting and returns its node ID. A new mounting gets three
        /// things: a Mounting node, a MountingInformation row with a freshly allocated ID, and a
        /// link from the node to that row. An existing mounting only has its MountingInformation
        /// row updated. In both cases its info lists are then replaced. Failures throw rather than
        /// return -1: when node creation yields -1, and when the insert or update affects anything
        /// other than one row.
        /// </summary>
        public int SaveMounting(Mounting mount, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            var query = String.Empty;

            if (mount.ID == -1) //new
            {

                var nMount = repo.CreateNewNode((int) StructureEnums.NodeTypes.Mounting, 0, "Mounting", transaction);
                if (nMount != -1)
                {
                    // The MountingInformation ID is allocated separately from the node ID, so a
                    // mounting carries two IDs: the node ID in mount.ID and this row ID in
                    // mount.MountingInfoID.
                    var mountInfoID = repo.GetNextFreeId("MountingInformation", transaction);

                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsNew =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

                    paramsNew.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, mountInfoID));
                    paramsNew.Add(new OleDatabaseCommandParameter("DefaultDistance", OleDbType.Double,
                        mount.DefaultDistance));
                    paramsNew.Add(new OleDatabaseCommandParameter("MountingHeight", OleDbType.Double,
                        mount.MountingHeight));
                    paramsNew.Add(new OleDatabaseCommandParameter("MountingTypeMappingID", OleDbType.Integer,
                        mount.MountingType));
                    paramsNew.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, mount.DialDefined));

                    var insertQuery =
                            "INSERT INTO MountingInformation (ID, DefaultDistance, MountingHeight, MountingTypeMappingID, DialDefined) VALUES " +
                            "([ID:], [DefaultDistance:], [MountingHeight:], [MountingTypeMappingID:], [DialDefined:])";

                    
                    // The IDs are written back only after the insert affects exactly one row. When
                    // this throws, mount.ID stays -1 and MountingInfoID is unchanged, even though
                    // the node was already created.
                    if (ExecuteDBNonQuery(insertQuery, paramsNew, transaction) != 1)
                    {
                        throw new Exception("Cannot save Mounting-Information");
                    }

                    mount.MountingInfoID = mountInfoID;
                    mount.ID = nMount;

                    // The node-to-row link is what GetMounting later follows to find this
                    // MountingInformation row.
                    repo.CreateLinkIfNotExists(nMount, TableNames.Node, mountInfoID, TableNames.MountingInfo);
                    repo.SaveInformationList(mount, transaction);
                    repo.SaveLangDepInfoList(mount, transaction);
                    return nMount;
                }
                else
                {
                    throw new Exception("Mounting-Node-Creation failed");
                }

            }
            else //update
            {
                // The row is found by mount.MountingInfoID, not by the node ID. An update
                // therefore needs MountingInfoID to hold the value set by GetMounting or by an
                // earlier insert. If no row has that ID, the affected count is 0 and the method
                // throws.
                query =
                    "UPDATE MountingInformation SET DefaultDistance=[DefaultDistance:], MountingHeight=[MountingHeight:], " +
                    "MountingTypeMappingID=[MountingTypeMappingID:], DialDefined=[DialDefined:] WHERE ID=[ID:]";

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsUpdate =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                OleDatabaseCommandParameter cpDistU = new OleDatabaseCommandParameter("DefaultDistance", OleDbType.Double, mount.DefaultDistance);
                OleDatabaseCommandParameter cpMountHeightU = new OleDatabaseCommandParameter("MountingHeight", OleDbType.Double, mount.MountingHeight);
                OleDatabaseCommandParameter cpMountTypeMapIDU = new OleDatabaseCommandParameter("MountingTypeMappingID", OleDbType.Integer, mount.MountingType);
                OleDatabaseCommandParameter cpDialDefinedU = new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, mount.DialDefined);
                OleDatabaseCommandParameter cpMountInfoIDU = new OleDatabaseCommandParameter("ID", OleDbType.Integer, mount.MountingInfoID);
                paramsUpdate.Add(cpDistU);
                paramsUpdate.Add(cpMountHeightU);
                paramsUpdate.Add(cpMountTypeMapIDU);
                paramsUpdate.Add(cpDialDefinedU);
                paramsUpdate.Add(cpMountInfoIDU);

                if (ExecuteDBNonQuery(query, paramsUpdate, transaction) != 1)
                {
                    throw new Exception("Update Article-Information failed");
                }

                // As in SaveMountingOptionals, info links are cleared before the lists are saved,
                // so the stored lists end up matching the object.
                repo.DeleteAllInfoLinks(mount.ID, transaction);
                repo.DeleteAllLangDepInfoLinks(mount.ID, transaction);
                repo.SaveInformationList(mount, transaction);
                repo.SaveLangDepInfoList(mount, transaction);
                return mount.ID;
          }
        }


        public Mounting GetMounting(int nodeID, int langID, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();
            Mounting mount = null;

            var paramsCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter cp1 =
                new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            OleDatabaseCommandParameter cp2 = new OleDatabaseCommandParameter("MountingInfoTable", OleDbType.Integer, (int) TableNames.MountingInfo);
            paramsCollection.Add(cp1);
            paramsCollection.Add(cp2);

            var dt =
                ExecuteDBQuery(
                    "SELECT MountingInformation.ID, MountingInformation.DefaultDistance, MountingInformation.MountingHeight, MountingInformation.MountingTypeMappingID, MountingInformation.DialDefined\r\n" +
                    "            FROM (Node INNER JOIN Link ON Node.ID = Link.ParentID) INNER JOIN MountingInformation ON Link.ChildID = MountingInformation.ID\r\n" +
                    "            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[MountingInfoTable:]", paramsCollection, true);

            // Only the first row is used. If a node had several MountingInformation links, the
            // others would be ignored.
            if (dt.Rows.Count > 0)
            {
                var miID = Convert.ToInt32(dt.Rows[0]["ID"]);
                var defDistance = Convert.ToDouble(dt.Rows[0]["DefaultDistance"]);
                var mountHeight = Convert.ToDouble(dt.Rows[0]["MountingHeight"]);
                var mountTypeMappingID = Convert.ToInt32(dt.Rows[0]["MountingTypeMappingID"]);
                var dialDefined = Convert.ToInt32(dt.Rows[0]["DialDefined"]);

                mount = new Mounting();
                // mount.ID is the node ID passed in, while MountingInfoID comes from the row,
                // which keeps the two IDs needed by SaveMounting's update path.
                mount.ID = nodeID;
                mount.MountingHeight = mountHeight;
                mount.MountingInfoID = miID;
                mount.DefaultDistance = defDistance;
                mount.MountingType = mountTypeMappingID;
                mount.Infos = repo.GetInformationList(nodeID, transaction);
                mount.LangDepInfos = repo.GetLanguageDependentInformationList(nodeID, langID, transaction);
                mount.DialDefined = dialDefined;

                // This lookup runs last because it needs MountingType and DialDefined already set.
                // It yields -1 when no mapping row has that ID and DialDefined value.
                mount.DialuxMountingType = GetDialuxMountingTypeID(mount.MountingType, mount.DialDefined, transaction);
            }
            return mount;
        }


        /// <summary>
        /// Builds a group for nodeID from its Mounting sub-nodes, loading each through GetMounting,
        /// plus its own info lists. A group is returned even when the node has no mountings. A
        /// sub-node without a linked MountingInformation row makes GetMounting return null, and
        /// that null is added to Mountings as is.
        /// </summary>
        public MountingOptional GetMountingOptionals(int nodeID, int langID, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            var mountOpts = new MountingOptional();
            mountOpts.ID = nodeID;
            var mountNodes = repo.GetSubNodes(nodeID, (int) NodeTypes.Mounting, transaction);
            if (mountNodes.Count > 0)
            {
                foreach (Node mn in mountNodes)
                {
                    mountOpts.Mountings.Add(GetMounting(mn.Id, langID, transaction));

                }
            }
            mountOpts.LangDepInfos = repo.GetLanguageDependentInformationList(nodeID, langID, transaction);
            mountOpts.Infos = repo.GetInformationList(nodeID, transaction);

            return mountOpts;
        }

        /// <summary>
        /// Lists all mapping rows that have a name in langID, as Items of ID, name and DialuxID.
        /// Rows are not filtered by DialDefined, so mappings sharing an ID but differing in
        /// DialDefined each give an Item. A mapping with no name in this language is left out,
        /// because the join is an inner join.
        /// </summary>
        public List<Item> GetMountingTypeList(int langID, bool transaction)
        {

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsCollection =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter cp = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            paramsCollection.Add(cp);

            var dt =
                ExecuteDBQuery(
                    "SELECT MountingTypeMapping.ID, Content, DialuxID FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID = [LangID:]",
                    paramsCollection, transaction);

            List<Item> mTypes = new List<Item>();

            int rowCount = dt.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                int id = Convert.ToInt32(dt.Rows[i]["ID"]);
                string name = (string) dt.Rows[i]["Content"];
                int idx = Convert.ToInt32(dt.Rows[i]["DialuxID"]);
                Item mt = new Item(id, name, idx);
                mTypes.Add(mt);
            }
            return mTypes;
        }

        /// <summary>
        /// Returns a table of user mapping types (DialDefined 0) in langID, with columns No, Name,
        /// DialuxMT and Used. The RIGHT JOIN keeps mapping rows that no MountingInformation row
        /// uses. Count over the joined column skips those nulls, so an unused type shows Used 0,
        /// while a type referenced by three mountings with the same DialDefined shows 3. The
        /// language and DialDefined filters sit in HAVING, applied to the grouped columns.
        /// </summary>
        public DataTable GetUserDefinedMountingTypes(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsCollection =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter cp = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            paramsCollection.Add(cp);

            return
                ExecuteDBQuery(
                    "SELECT MountingTypeMapping.ID AS [No], LanguageDependentInfo.[Content] AS Name, MountingTypeMapping.DialuxID AS DialuxMT, Count(MountingInformation.MountingTypeMappingID) AS Used\r\n" +
                    "            FROM MountingInformation RIGHT JOIN (MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID = LanguageDependentInfo.ID) ON (MountingInformation.MountingTypeMappingID = MountingTypeMapping.ID AND MountingInformation.DialDefined = MountingTypeMapping.DialDefined)\r\n" +
                    "            GROUP BY MountingTypeMapping.ID, LanguageDependentInfo.[Content], MountingTypeMapping.DialuxID, LanguageDependentInfo.LanguageID, MountingTypeMapping.DialDefined\r\n" +
                    "            HAVING (((LanguageDependentInfo.LanguageID)=[LangID:]) AND ((MountingTypeMapping.DialDefined)=0))",
                    paramsCollection, transaction);

        }


        /// <summary>
        /// Returns the name record of the mapping identified by both mountingTypeID and
        /// dialDefined, in langID, or null when there is none. Content is cast directly and
        /// trimmed, so a DBNull name throws. TypeName goes through ToString, so DBNull becomes an
        /// empty string. LangID is set from the argument, not read from the row.
        /// </summary>
        public LanguageDependentInformation GetMountingTypeLanguageDependentInfo(int mountingTypeID, int dialDefined,
            int langID, bool transaction)
        {

            LanguageDependentInformation result = null;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsCollection =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter cp1 =
                new OleDatabaseCommandParameter("ID", OleDbType.Integer, mountingTypeID);
            OleDatabaseCommandParameter cp2 = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            OleDatabaseCommandParameter cp3 = new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined);
            paramsCollection.Add(cp1);
            paramsCollection.Add(cp2);
            paramsCollection.Add(cp3);

            var dt =
                ExecuteDBQuery(
                    "SELECT LanguageDependentInfo.ID, LanguageDependentInfo.Content, LanguageDependentInfo.TypeName, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.SortNo, LanguageDependentInfo.DialDefined FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE MountingTypeMapping.ID = [ID:] AND LanguageDependentInfo.LanguageID = [LangID:] AND MountingTypeMapping.DialDefined=[DialDefined:]",
                    paramsCollection, transaction);

            if (dt.Rows.Count > 0)
            {
                int ldiID = Convert.ToInt32(dt.Rows[0]["ID"]);
                var title = ((string) dt.Rows[0]["Content"]).Trim();
                var valueTypeN = dt.Rows[0]["TypeName"].ToString();
                int ldiType = Convert.ToInt32(dt.Rows[0]["LanguageDependentInfoTypeID"]);
                int dialDefinedR = Convert.ToInt32(dt.Rows[0]["DialDefined"]);

                result = new LanguageDependentInformation();
                result.LangID = langID;
                result.InformationTypeID = ldiType;
                result.ID = ldiID;
                result.Content = title;
                result.TypeName = valueTypeN;
                result.DialDefined = dialDefinedR;
            }
            return result;
        }

        /// <summary>
        /// Deletes the mapping row matching both keys. The affected count is not checked, so a
        /// missing row is not reported.
        /// </summary>
        public void DeleteMountingTypeMappingEntry(int mountingTypeID, int dialDefined, bool transaction)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var param1 = new OleDatabaseCommandParameter("ID", OleDbType.Integer, mountingTypeID);
            var param2 = new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined);
            parameters.Add(param1);
            parameters.Add(param2);

            this.ExecuteDBNonQuery("DELETE FROM MountingTypeMapping WHERE ID=[ID:] AND DialDefined=[DialDefined:]", parameters, transaction);
        }

        /// <summary>
        /// Removes a user-defined mapping type (DialDefined 0) together with its name record and
        /// that record's link. The name ID must be read before the mapping row is deleted, because
        /// the lookup reaches it through the mapping join. The lookup uses language 0; if there is
        /// no such row it returns null, and reading .ID throws before anything is deleted.
        /// </summary>
        public void DeleteUserDefinedMountingType(int mountingTypeID, bool transaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            var ldiID = GetMountingTypeLanguageDependentInfo(mountingTypeID, 0, 0, transaction).ID;

            DeleteMountingTypeMappingEntry(mountingTypeID, 0, transaction);

            List<int> infoIDList = new List<int>();
            infoIDList.Add(ldiID);
            repo.DeleteLangDepInformation(infoIDList, transaction);
            // This undoes the link that SaveNewMountingType creates from the SystemSettings node
            // to the name record.
            repo.DeleteLink((int)NodeTypes.SystemSettings, ldiID, TableNames.LDI, transaction);
        }


        /// <summary>
        /// Points the mapping row with this ID and DialDefined at a different DialuxID. It returns
        /// true only when exactly one row changed; no match gives false, and so would several
        /// matches.
        /// </summary>
        public bool UpdateMountingTypeMapping(int userDefinedMountingTypeID, int dialuxMountingTypeID, int dialDefined,
            bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsCollection =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            
            OleDatabaseCommandParameter cp1 = new OleDatabaseCommandParameter("DialuxID", OleDbType.Integer, dialuxMountingTypeID);
            OleDatabaseCommandParameter cp2 = new OleDatabaseCommandParameter("ID", OleDbType.Integer, userDefinedMountingTypeID);
            OleDatabaseCommandParameter cp3 = new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined);
            paramsCollection.Add(cp1);
            paramsCollection.Add(cp2);
            paramsCollection.Add(cp3);

            if (ExecuteDBNonQuery("UPDATE MountingTypeMapping SET DialuxID=[DialuxID:] WHERE ID=[ID:] AND DialDefined=[DialDefined:]",
                paramsCollection, transaction) != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists Dialux-defined mappings (DialDefined 1) named in langID. Each Item is keyed by
        /// DialuxID rather than by mapping ID, which makes these items the Dialux types themselves.
        /// </summary>
        public List<Item> GetDialuxMountingTypeList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsCollection =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter cp = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            paramsCollection.Add(cp);

            var dt = ExecuteDBQuery("SELECT Content, DialuxID FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageID = [LangID:] AND MountingTypeMapping.DialDefined=1",
                    paramsCollection, transaction);

            List<Item> mtList = new List<Item>();

            int rowCount = dt.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                string name = (string)dt.Rows[i]["Content"];
                Item item = new Item(Convert.ToInt32(dt.Rows[i]["DialuxID"]), name);
                mtList.Add(item);
            }
            return mtList;
        }

        /// <summary>
        /// Returns the DialuxID for the mapping with both keys, or -1 when no row matches. The
        /// (int) unboxing expects a 32-bit integer column.
        /// </summary>
        public int GetDialuxMountingTypeID(int mountingTypeID, int dialDefined, bool transaction)
        {
            int dialuxMT = -1;

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var param = new OleDatabaseCommandParameter("MTID", OleDbType.Integer, mountingTypeID);
            var param1 = new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined);
            parameters.Add(param);
            parameters.Add(param1);

            var dt = ExecuteDBQuery("SELECT MountingTypeMapping.DialuxID\r\n" +
                                     "            FROM MountingTypeMapping\r\n" +
                                     "            WHERE MountingTypeMapping.ID=[MTID:] AND MountingTypeMapping.DialDefined=[DialDefined:]", parameters, transaction);

            if (dt.Rows.Count > 0)
            {
                dialuxMT = (int)dt.Rows[0]["DialuxID"];
            }
            return dialuxMT;
        }

        /// <summary>
        /// Collects the distinct MountingType values of all LuminaireTypeInformation rows with this
        /// GUIShapeID, converted to int. The result is empty when the shape has none.
        /// </summary>
        public List<int> GetDialuxMountingTypeIDs(int guiShapeID, bool transaction)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var param = new OleDatabaseCommandParameter("guiShapeID", OleDbType.Integer, guiShapeID);
            parameters.Add(param);

            var dt = ExecuteDBQuery("SELECT DISTINCT LuminaireTypeInformation.MountingType\r\n" +
            "                                 FROM LuminaireTypeInformation\r\n" +
            "                                 WHERE (((LuminaireTypeInformation.GUIShapeID)=[guiShapeID:]))", parameters,
                transaction);

            List<int> dialuxMountingTypes = new List<int>();

            int rowCount = dt.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                int dialuxMountingType = Convert.ToInt32(dt.Rows[i]["MountingType"]);
                dialuxMountingTypes.Add(dialuxMountingType);
            }
            return dialuxMountingTypes;
        }

        /// <summary>
        /// Returns the mapping's name in langID, or an empty string when no row matches the ID,
        /// DialDefined and language together.
        /// </summary>
        public string GetMountingTypeName(int mountingType, int dialDefined, int langID, bool transaction)
        {
            string result = String.Empty;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsCollection =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter cp1 =
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            OleDatabaseCommandParameter cp2 =
                new OleDatabaseCommandParameter("MTID", OleDbType.Integer, mountingType);
            OleDatabaseCommandParameter cp3 =
                new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined);
            paramsCollection.Add(cp1);
            paramsCollection.Add(cp2);
            paramsCollection.Add(cp3);

            var dt = ExecuteDBQuery("SELECT LanguageDependentInfo.[Content] FROM MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID WHERE LanguageDependentInfo.LanguageID=[LangID:] AND MountingTypeMapping.ID=[MTID:] AND MountingTypeMapping.DialDefined=[DialDefined:]",
                paramsCollection, transaction);

            if (dt.Rows.Count > 0)
            {
                result = (string)dt.Rows[0]["Content"];
            }
            return result;
        }

        /// <summary>
        /// Returns mapping types whose DialuxID is in the list, each as an Item holding ID, name
        /// and an int pair of DialuxID and DialDefined. An empty list returns an empty result
        /// without querying. The language-0 rows decide which types appear; a name found in langID
        /// replaces the language-0 name. A type with no language-0 row is left out even when it has
        /// a langID name.
        /// </summary>
        public List<Item> GetMountingTypesByDialuxID(int langID, List<int> dialuxMountingTypes, bool transaction)
        {

            List<Item> itemList = new List<Item>();

            if (dialuxMountingTypes.Count > 0)
            {
                // The IN list is built by concatenation. For example, [3, 7] gives "3,7," and then
                // "3,7" after TrimEnd. Only int values go into the text.
                string dmtIDss = String.Empty;
                foreach (int id in dialuxMountingTypes)
                {
                    dmtIDss += id + ",";
                }
                dmtIDss = dmtIDss.TrimEnd(',');

                var query =
                    "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM " +
                    "MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID" +
                    " WHERE LanguageDependentInfo.LanguageID = [LangID:] AND DialuxID in (" + dmtIDss + ")";

                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                var param = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
                parameters.Add(param);

                // The first query (dt) holds names in the requested language, used only as
                // replacements. The second (dt1), with the same text but language 0, gives the
                // rows that are returned.
                var dt = this.ExecuteDBQuery(query, parameters, transaction);

                query =
                    "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM " +
                    "MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID" +
                    " WHERE LanguageDependentInfo.LanguageID = [LangID:] AND DialuxID in (" + dmtIDss + ")";

                var parameters1 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                var param1 = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, (int) 0);
                parameters1.Add(param1);

                var dt1 = this.ExecuteDBQuery(query, parameters1, transaction);

                int duplicateRowCount = dt.Rows.Count;

                int rowCount = dt1.Rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    int id = Convert.ToInt32(dt1.Rows[i]["ID"]);
                    string name = (string)dt1.Rows[i]["Content"];
                    int dialDefined = Convert.ToInt32(dt1.Rows[i]["DialDefined"]);

                    // A langID row counts as a match only when both ID and DialDefined agree and
                    // its Content is neither DBNull nor empty, and the first such row wins. For
                    // example, a language-0 row (ID 5, DialDefined 0, "A") paired with a langID
                    // row (ID 5, DialDefined 0, "B") yields Item(5, "B", {DialuxID, 0}).
                    for (int j = 0; j < duplicateRowCount; j++)
                    {
                        int checkId = Convert.ToInt32(dt.Rows[j]["ID"]);
                        int checkDialDefined = Convert.ToInt32(dt.Rows[j]["DialDefined"]);

                        if (checkId == id && checkDialDefined == dialDefined && dt.Rows[j]["Content"] != DBNull.Value)
                        {
                            string localizedName = (string) dt.Rows[j]["Content"];
                            if (!string.IsNullOrEmpty(localizedName))
                            {
                                name = localizedName;
                                break;
                            }
                        }
                    }



                    // The int pair keeps DialDefined with each item, because the ID alone does not
                    // identify a mapping row.
                    Item item = new Item(id, name, new int[] {Convert.ToInt32(dt1.Rows[i]["DialuxID"]), dialDefined});
                    itemList.Add(item);
                }
            }

            return itemList;
        }

        /// <summary>
        /// Same name resolution as GetMountingTypesByDialuxID but over all mapping types. The
        /// language-0 rows set the result, and a non-empty langID name with the same ID and
        /// DialDefined replaces the default name. When langID is 0, both queries return the same
        /// rows.
        /// </summary>
        public List<Item> GetAllMountingTypes(int langID, bool transaction)
        {
            List<Item> itemList = new List<Item>();

            var query =
                "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM " +
                "MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID" +
                " WHERE LanguageDependentInfo.LanguageID = [LangID:]";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var param = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            parameters.Add(param);

            var dt = this.ExecuteDBQuery(query, parameters, transaction);

            query =
                "SELECT MountingTypeMapping.ID, Content, DialuxID, MountingTypeMapping.DialDefined FROM " +
                "MountingTypeMapping INNER JOIN LanguageDependentInfo ON MountingTypeMapping.LanguageDependentInfoID=LanguageDependentInfo.ID" +
                " WHERE LanguageDependentInfo.LanguageID = [LangID:]";

            var parameters1 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            var param1 = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, (int)0);
            parameters1.Add(param1);

            var dt1 = this.ExecuteDBQuery(query, parameters1, transaction);

            // The inner scan runs once per language-0 row, so the work grows with the product of
            // the two row counts.
            int duplicateRowCount = dt.Rows.Count;

            int rowCount = dt1.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                int id = Convert.ToInt32(dt1.Rows[i]["ID"]);
                string name = (string)dt1.Rows[i]["Content"];
                int dialDefined = Convert.ToInt32(dt1.Rows[i]["DialDefined"]);

                for (int j = 0; j < duplicateRowCount; j++)
                {
                    int checkId = Convert.ToInt32(dt.Rows[j]["ID"]);
                    int checkDialDefined = Convert.ToInt32(dt.Rows[j]["DialDefined"]);

                    if (checkId == id && checkDialDefined == dialDefined && dt.Rows[j]["Content"] != DBNull.Value)
                    {
                        string localizedName = (string)dt.Rows[j]["Content"];
                        if (!string.IsNullOrEmpty(localizedName))
                        {
                            name = localizedName;
                            break;
                        }
                    }
                }



                Item item = new Item(id, name, new int[] { Convert.ToInt32(dt1.Rows[i]["DialuxID"]), dialDefined });
                itemList.Add(item);
            }

            return itemList;
        }



        /// <summary>
        /// Adds a mapping type in three steps: a new name record, a link from the SystemSettings
        /// node to it, and a MountingTypeMapping row pointing at it. It returns false, after
        /// rolling back, when the name already exists or the insert affects anything other than one
        /// row. When transaction is true the method opens its own transaction here, and it rolls
        /// back or ends that transaction before each return.
        /// </summary>
        public bool SaveNewMountingType(string mountingTypeName, int dialuxMountingType, int dialDefined, int langID, bool transaction)
        { 
            StructureRepository structureRepository = Locator.Resolve<StructureRepository>();

            if (transaction)
                BeginTransaction();

            LanguageDependentInformation ldi = new LanguageDependentInformation();
            ldi.Content = mountingTypeName;
            ldi.InformationTypeID = (int) LanguageDependentInfoTypes.MountingType;
            // The name record always gets DialDefined 1, whatever dialDefined is passed. The
            // argument is used only for the mapping row's ID allocation and its DialDefined
            // column.
            ldi.DialDefined = 1;
            ldi.LangID = langID;

            // A result other than -1 means an equal name record is already stored, so a duplicate
            // name is rejected before anything is written.
            var id = structureRepository.CheckLanguageDependentInformationInDB(ldi, transaction);
            if (id == -1)
            {
                id = structureRepository.GetNextFreeId("LanguageDependentInfo", transaction);
                ldi.ID = id;
                structureRepository.SaveLanguageDependentInformation(ldi);
            }
            else
            {
                if (transaction)
                    RollBackTransaction();

                return false;
            }

            structureRepository.CreateLinkIfNotExists((int) NodeTypes.SystemSettings, TableNames.Node, ldi.ID,
                TableNames.LDI);

            // The mapping ID is allocated with dialDefined passed along, since mapping rows are
            // identified by ID and DialDefined together.
            var mTypeMappingID = structureRepository.GetNextFreeId("MountingTypeMapping", dialDefined, transaction);

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramsNew =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            paramsNew.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, mTypeMappingID));
            paramsNew.Add(new OleDatabaseCommandParameter("DialuxID", OleDbType.Integer, dialuxMountingType)); 
            paramsNew.Add(new OleDatabaseCommandParameter("LanguageDependentInfoID", OleDbType.Integer, ldi.ID));
            paramsNew.Add(new OleDatabaseCommandParameter("DialDefined", OleDbType.Integer, dialDefined));
             
            var insertQuery =
                "INSERT INTO MountingTypeMapping (ID, DialuxID, LanguageDependentInfoID, DialDefined ) VALUES " +
                "([ID:], [DialuxID:], [LanguageDependentInfoID:], [DialDefined:])";


            // The mapping row refers to ldi.ID, so the name record must be saved before this
            // insert runs.
            if (ExecuteDBNonQuery(insertQuery, paramsNew, true) != 1)
            {
                if (transaction)
                    RollBackTransaction();
                return false;
            }

            if (transaction)
                EndTransaction();
            return true;
        }

        #endregion

        #endregion
    }

}
