/*
 * Reads and writes article attribute definitions, their per-language display names, per-article
 * attribute values and attribute templates in an OLE DB database, all through one shared DBA
 * object. Definitions come from LS_AttributeGroup, LS_Attribute and their text tables. Values live
 * in LS_AttributeValues, keyed by attribute and article node, and template values in
 * LS_AttributeTemplateValues, keyed by attribute and template. Public entry points switch on
 * AttributeType and pass a typed wrapper to one private reader or writer per kind: tagged,
 * numeric, multiple numeric, range and string. Most writers select first and then update, insert
 * or delete inside a BeginTransaction/EndTransaction pair, and each early return ends that
 * transaction before leaving.
 */
using System;
using System.Collections.Generic;
using Dial.Data.OleDatabases;
using Structure.LumSearchDataAccess.DataStructure;
using Structure.LumSearchDataAccess.XmlImporter;
using System.Data.OleDb;
using Dial.External;
using System.Data;

namespace Structure.LumSearchDataAccess
{
    #region LumsearchAttributeDataAccess

    /// <summary>
    /// One instance serves as the attribute data access, the template manager and a disposable
    /// owner of the database object it is given. Every method of the instance shares that object. A
    /// transaction begun in one method is therefore open on the same object when that method calls
    /// another, as SaveAttributeGroups does for the group translations and attributes.
    /// </summary>
    public class LumsearchAttributeDataAccess : ILumsearchAttributeDataAccess, IDisposable, IAttributeDataAccess, ITemplateManager
    {
        /// <summary>
        /// The single database object behind every query, command and transaction call in this
        /// class. The constructor assigns it and nothing reassigns it later.
        /// </summary>
        private readonly DBA _dba;

        #region Constructor

        /// <summary>
        /// Stores the database object first and then checks that its database file exists. A
        /// missing file raises FileNotFoundException carrying the path. If dba is null, reading
        /// PathToDatabaseFile throws NullReferenceException before the check can run.
        /// </summary>
        public LumsearchAttributeDataAccess(DBA dba)
        {
            this._dba = dba;
            // Checked here so that a wrong path fails at construction rather than at the first
            // query.
            if (!System.IO.File.Exists(dba.PathToDatabaseFile))
            {
                throw new System.IO.FileNotFoundException("Database path not found.", dba.PathToDatabaseFile);
            }
        }

        #endregion

        #region ILum.Search AttributeDataAccess Implementation

        /// <summary>
        /// Saves one attribute value for an article. It returns false without touching the database
        /// when the attribute is Unchanged or of an unknown type. Otherwise it wraps the attribute
        /// in the typed data class for its kind, calls the matching private writer, and returns
        /// true. Each of those writers opens and ends its own transaction.
        /// </summary>
        public bool SaveAttributeData(ArticleAttribute attribute, int articleId)
        {
            // Unchanged attributes are skipped before any wrapping. For that reason AssignTemplate
            // only writes attributes whose state differs from Unchanged.
            if (attribute.DataState == DataState.Unchanged) return false;
            switch (attribute.Type)
            {
                case AttributeType.Tagged:
                    this.SaveTaggedAttributeData(new TaggedAttributeData(attribute), articleId);
                    break;
                case AttributeType.Numeric:
                    this.SaveNumericAttributeData(new NumericAttributeData(attribute), articleId);
                    break;
                case AttributeType.MultipleNumeric:
                    this.SaveMultipleDiscreteNumericAttributeData(new MultipleDiscreteNumericAttributeData(attribute), articleId);
                    break;
                case AttributeType.Range:
                    this.SaveNumericRangeAttributeData(new NumericRangeAttributeData(attribute), articleId);
                    break;
                case AttributeType.String:
                    this.SaveTextualAttributeData(new TextualAttributeData(attribute), articleId);
                    break;
                default:
                    return false;
            }
            return true;
        }

        #endregion
        #region IDisposable Implementation

        /// <summary>
        /// Runs the private Dispose(true), which may roll back an open transaction or close the
        /// connection, and then removes this object from finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a data structure containing all ArticleAttributes defined in the database under one group node. 
        /// </summary>
        /// <param name="attributeGroupReplicationId">The replication id of the given attribute group.</param>
        /// <returns>ArticleAttribute Group data structure</returns>
        public AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId)
        {
            // Looks up the group by its replication id. Only the first matching row is used.
            string sql = "SELECT * FROM LS_AttributeGroup WHERE ReplicationID = [ReplicationID:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("ReplicationID:", OleDbType.VarWChar, attributeGroupReplicationId));

            var dt = _dba.ExecuteDBQuery(sql, parms, false);
            // An unknown replication id yields null. The overload that takes an article id
            // dereferences the result without checking it.
            if (dt.Rows.Count == 0) return null;

            DataRow attributeGroupRow = dt.Rows[0];
            AttributeGroup newGroup = new AttributeGroup();
            newGroup.ReplicationId = attributeGroupReplicationId;
            // The group's display name is taken from the InternalName column, not from a
            // translation. The cast throws InvalidCastException if the column holds DBNull.
            newGroup.GroupDisplayName = ((string)attributeGroupRow["InternalName"]);
            newGroup.Translations = new List<KeyValuePair<int, string>>();

            // setup the translations
            string textSql = "SELECT * FROM LS_AttributeGroupText WHERE AttributeGroupID=[AttributeGroupID:];";
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("AttributeGroupID:", OleDbType.Integer, attributeGroupRow["AttributeGroupID"]));
            // Adds one (languageID, DisplayName) pair per row of the group's text table. Rows are
            // kept in the order the query returns them, and duplicate language ids are not merged.
            foreach (DataRow row in _dba.ExecuteDBQuery(textSql, parms, true).Rows)
            {
                int languageId = (int)row["languageID"];
                string displayName = (string)row["DisplayName"];
                KeyValuePair<int, string> translatedText = new KeyValuePair<int, string>(languageId, displayName);
                newGroup.Translations.Add(translatedText);
            }

            // load all attributes
            string attributesSql = "SELECT * FROM LS_Attribute WHERE AttributeGroupID=[AttributeGroupID:];";
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("AttributeGroupID:", OleDbType.Integer, attributeGroupRow["AttributeGroupID"]));
            // Selects every LS_Attribute row with this group id. ParentID is not filtered, so
            // detail attributes saved under the group are listed here alongside top-level ones.
            DataTable attributesTable = _dba.ExecuteDBQuery(attributesSql, parms, true);
            newGroup.Attributes = new List<ArticleAttribute>();
            // Each attribute is reloaded by replication id. That costs two more queries per
            // attribute: its row and its translations.
            foreach (DataRow attributeRow in attributesTable.Rows)
            {
                string attId = (string)attributeRow["ReplicationID"];
                newGroup.Attributes.Add(this.GetLocalizedAttributeInitData(attId));
            }
            return newGroup;

        }

        /// <summary>
        /// Returns the attribute with the given replication id together with its translations. 
        /// </summary>
        /// <param name="attributeReplicationId">The replication id of the given attribute.</param>
        /// <returns>ArticleAttribute data structure</returns>
        public ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId)
        {
            // Builds an attribute definition without any article value. It reads the LS_Attribute
            // row by replication id and fills the name, the id, the type and the translations from
            // LS_AttributeText. It returns null if no row matches.
            string sql = "SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, attributeReplicationId));

            var dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count == 0) return null;

            DataRow attributeRow = dt.Rows[0];

            ArticleAttribute newAttribute = new ArticleAttribute();
            newAttribute.ReplicationId = attributeReplicationId;
            newAttribute.LocalizedDisplayName =((string)attributeRow["InternalName"]);
            newAttribute.Id = ((int)attributeRow["AttributeID"]);
            // A missing AttributeType falls back to Tagged. Any other value is cast directly to
            // the enum.
            if (attributeRow["AttributeType"] is DBNull) newAttribute.Type = AttributeType.Tagged;
            else newAttribute.Type = ((AttributeType)attributeRow["AttributeType"]);
            newAttribute.Translations = new List<KeyValuePair<int, string>>();

            // setup the translations
            string textSql = "SELECT * FROM LS_AttributeText WHERE AttributeID=[AttributeID:];";
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeRow["AttributeID"]));
            foreach (DataRow row in _dba.ExecuteDBQuery(textSql, parms, true).Rows)
            {
                int languageId = (int)row["languageID"];
                string textualValue = (string)row["DisplayName"];
                KeyValuePair<int, string> translatedText = new KeyValuePair<int, string>(languageId, textualValue);
                newAttribute.Translations.Add(translatedText);
            }
            // Marks the definition Empty because no article value has been read. The overloads
            // taking an article id or a template id replace Data and DataState afterwards.
            newAttribute.DataState = DataState.Empty;
            return newAttribute;
        }

        /// <summary>
        /// Updates the collection of <see cref="LS_AttributeGroup"/> and <see cref="LS_Attribute"/> in the database. 
        /// Updates and inserts when the given attributes are new.
        /// </summary>
        public void SaveAttributeGroups(IList<AttributeGroup> attributeGroups)
        {
            // One transaction spans the whole list. For an existing group, the group row, its
            // translations and its attributes are written inside it, and it is closed only at the
            // end.
            _dba.BeginTransaction();
            foreach (AttributeGroup group in attributeGroups)
            {
                string sql;
                int groupId = 0;
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
                bool dataExists = false;
                sql = "SELECT * FROM LS_AttributeGroup WHERE ReplicationID = [ReplicationID:];";
                parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, group.ReplicationId));
                var dt = _dba.ExecuteDBQuery(sql, parms, true);

                // Finding a row decides between update and insert. It also supplies the database
                // id that the translations and attributes are keyed by. The column is read as
                // AttributeGroupId and cast straight to int.
                if (dt.Rows.Count > 0)
                {
                    dataExists = true;
                    groupId = ((int)dt.Rows[0]["AttributeGroupId"]);
                }

                if (dataExists)
                {
                    sql = string.Format(@"UPDATE LS_AttributeGroup SET InternalName = [InternalName:] WHERE ReplicationID = [ReplicationID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, group.GroupDisplayName));
                    parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, group.ReplicationId));
                }
                else
                {
                    sql = string.Format("INSERT INTO LS_AttributeGroup (AttributeGroupID, ReplicationID, InternalName) VALUES ([AttributeGroupID:], [ReplicationID:], [InternalName:])");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, group.Id));
                    parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, group.ReplicationId));
                    parms.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, group.GroupDisplayName));

                    // Before a new group row is inserted, the transaction holding the writes so
                    // far is ended and a fresh one is begun. The insert and everything after it
                    // then fall into the new transaction.
                    _dba.EndTransaction();
                    _dba.BeginTransaction();


                }
                // Runs the UPDATE or the INSERT chosen above, with the matching parameter set.
                _dba.ExecuteDBNonQuery(sql, parms, true);

                // The translations and attributes below are keyed by the id read from the
                // database, or by group.Id for a newly inserted group.
                if (!dataExists) groupId = group.Id;

                // The translations go first and the attributes second. Both use groupId, so their
                // rows point at the group row just written.
                SaveAttributeGroupTranslations(group, groupId);
                this.SaveAttributes(group, groupId);
            }
            // Ends the transaction that is still open after the last group. With an empty list
            // this closes the transaction begun at the start without having written anything.
            _dba.EndTransaction();

        }

        /// <summary>
        /// If no data exist in the database, this method imports attributes and search terms from a predefined xml string in this project.
        /// </summary>
        public void PrepareDb()
        {
            // Seeds the database only when LS_Attribute has no rows at all. A single existing
            // attribute is enough to skip the import completely.
            DataTable dt = _dba.ExecuteDBQuery("SELECT * FROM LS_Attribute",null, false);
            LumSearchXmlImporter dataImporter = new LumSearchXmlImporter();
            if (dt.Rows.Count == 0)
            {
                // The importer is pointed at the same database file the DBA object uses, and then
                // given the embedded attribute and search term XML.
                dataImporter.TargetFile = _dba.PathToDatabaseFile;
                dataImporter.ImportXml(LumSearchDataAccessRes.AttributesAndSearchTerms);
            }
        }

        /// <summary>
        /// The MD5 (lower-case hex) of the attribute XML that PrepareDb imports, taken over its
        /// UTF-8 bytes.
        /// </summary>
        public string GetImportedXmlCheckSum()
        {
            // Hashes the UTF-8 bytes of the same embedded XML that PrepareDb imports. Callers can
            // compare this value with a stored one to notice that the resource has changed.
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(LumSearchDataAccessRes.AttributesAndSearchTerms));
                // BitConverter produces pairs joined by dashes, such as "AB-01-FF". Removing the
                // dashes and lowercasing gives "ab01ff". A 16-byte MD5 therefore always yields 32
                // hex characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Returns the <see cref="AttributeGroup"/> with the values of its subordinate <see cref="ArticleAttribute"/> instances for the given article.
        /// </summary>
        public AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId, int articleId)
        {
            // Loads the group definition and then fills in each attribute's article value. An
            // unknown group id makes the inner call return null, and the foreach then throws
            // NullReferenceException.
            var group = this.GetLocalizedGroupAttributeInitData(attributeGroupReplicationId);
            foreach (var attribute in group.Attributes)
            {
                // Only Data is copied from the per-article load. Each attribute in the group keeps
                // DataState Empty from the definition load, even when the article has a stored
                // value.
                attribute.Data = GetLocalizedAttributeInitData(attribute.ReplicationId, articleId).Data;
            }
            return group;
        }

        /// <summary>
        /// Returns the <see cref="ArticleAttribute"/> with its value for the given article.
        /// </summary>
        public ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId, int articleId)
        {
            // Loads the definition and then replaces it with a typed object that carries this
            // article's value and stored DataState. An unknown replication id gives null here, and
            // the switch then throws NullReferenceException.
            ArticleAttribute attribute = this.GetLocalizedAttributeInitData(attributeReplicationId);

            // Each case reads LS_AttributeValues for the pair (attribute id, article id). The
            // tagged, numeric, multiple numeric and string readers return a new typed wrapper. The
            // range reader returns the same object it was given.
            switch (attribute.Type)
            {
                case AttributeType.Tagged:
                    attribute = this.GetTaggedAttributeData(attribute, articleId);
                    break;
                case AttributeType.Numeric:
                    attribute = this.GetNumericAttributeData(attribute, articleId);
                    break;
                case AttributeType.MultipleNumeric:
                    attribute = this.GetMultipleNumericAttributeData(attribute, articleId);
                    break;
                case AttributeType.Range:
                    attribute = this.GetRangeAttributeData(attribute, articleId);
                    break;
                case AttributeType.String:
                    attribute = this.GetTextualAttributeData(attribute, articleId);
                    break;
                // A type outside the five known kinds is returned as the bare definition: Data
                // stays unset and DataState stays Empty.
                default:
                    break;
            }

            return attribute;
        }

        #region Getters
        /// <summary>
        /// Reads the Min and Max of the attribute's first value row for the article into a
        /// RangeValue. Without a row it sets Data to null and the state to Empty.
        /// </summary>
        private ArticleAttribute GetRangeAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            string sql;
            sql = "SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("AttributeID:", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("ArticleNodeId:", OleDbType.Integer, articleNodeId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                RangeValue range = new RangeValue();
                range.Min = Convert.ToDouble(dt.Rows[0]["MinValue"]);
                range.Max = Convert.ToDouble(dt.Rows[0]["MaxValue"]);
                attributeData.Data = range;
                // The stored DataState column is returned as is, so a value saved as
                // ConfirmedChange comes back as ConfirmedChange.
                attributeData.DataState = (DataState)dt.Rows[0]["DataState"];
            }
            else
            {
                attributeData.Data = null;
                attributeData.DataState = DataState.Empty;

            }
            return attributeData;
        }

        /// <summary>
        /// Reads TextValue from the first value row for the article. A DBNull TextValue makes the
        /// string cast throw InvalidCastException. Without a row, Data is null and the state is
        /// Empty. The result is rewrapped as TextualAttributeData.
        /// </summary>
        private ArticleAttribute GetTextualAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                attributeData.Data = ((string)dt.Rows[0]["TextValue"]);
                attributeData.DataState = (DataState)dt.Rows[0]["DataState"];
            }
            else
            {
                attributeData.Data = null;
                attributeData.DataState = DataState.Empty;

            }
            return new TextualAttributeData(attributeData);
        }

        /// <summary>
        /// A tagged value is stored as a number. Convert.ToBoolean turns any nonzero SingleValue
        /// into true (1 gives true, 0 gives false). The save code only ever keeps rows for tagged
        /// attributes, so a present row normally reads as true. Without a row, Data is null and the
        /// state is Empty.
        /// </summary>
        private TaggedAttributeData GetTaggedAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                attributeData.Data = Convert.ToBoolean(dt.Rows[0]["SingleValue"]);
                attributeData.DataState = (DataState)dt.Rows[0]["DataState"];
            }
            else
            {
                attributeData.Data = null;
                attributeData.DataState = DataState.Empty;

            }
            return new TaggedAttributeData(attributeData);
        }

        /// <summary>
        /// Reads the first value row's SingleValue as a double. When there is no row it sets the
        /// int 0 and the state Empty, not null.
        /// </summary>
        private NumericAttributeData GetNumericAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                double actual;
                // The column is parsed through its string form with the current culture. If
                // parsing fails, Data keeps whatever it held before and only DataState is taken
                // from the row.
                if(Double.TryParse(dt.Rows[0]["SingleValue"].ToString(),out actual))
                {
                   attributeData.Data = actual;
                }
                attributeData.DataState = (DataState)dt.Rows[0]["DataState"];
            }
            else
            {
                attributeData.Data = 0;
                attributeData.DataState = DataState.Empty;

            }
            return new NumericAttributeData(attributeData);
        }

        /// <summary>
        /// Collects the SingleValue of every value row for the attribute and article into a list,
        /// one entry per row. An article with no rows gets an empty list rather than null.
        /// </summary>
        private MultipleDiscreteNumericAttributeData GetMultipleNumericAttributeData(ArticleAttribute attributeData, int articleNodeId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            List<double> allValues = new List<double>();
            // The state starts as Empty and is overwritten by each row. With rows holding states A
            // and then B, the result carries B: the last row wins.
            attributeData.DataState = DataState.Empty;
            foreach (DataRow row in dt.Rows)
            {
                allValues.Add(Convert.ToDouble(row["SingleValue"]));
                attributeData.DataState = (DataState)row["DataState"];
            }

            attributeData.Data = allValues;

            return new MultipleDiscreteNumericAttributeData(attributeData);
        }



        #endregion

        /// <summary>
        /// Saves the translations of the given attribute group.
        /// </summary>
        /// <param name="group">The group to be the translations be saved for.</param>
        /// <param name="groupId">The auto incremented database id of an existing attribute group.</param>
        private void SaveAttributeGroupTranslations(AttributeGroup group, int groupId)
        {
            // For each (language id, text) pair on the group, updates the existing
            // LS_AttributeGroupText row for that group and language, or inserts one if there is
            // none. Languages already stored but absent from the list are left untouched.
            foreach (var translation in group.Translations)
            {
                string sql = string.Format(@"SELECT * FROM LS_AttributeGroupText WHERE AttributeGroupID = [AttributeGroupID:] AND LanguageID = [LanguageID:];");
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, groupId));
                parms.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, translation.Key));
                DataTable dt = _dba.ExecuteDBQuery(sql, parms,true);
                // A row found for this group and language means that language already has a name,
                // so only DisplayName is rewritten.
                if (dt.Rows.Count > 0)
                {
                    sql = string.Format(@"UPDATE LS_AttributeGroupText SET DisplayName = [DisplayName:] WHERE AttributeGroupID = [AttributeGroupID:] AND LanguageID = [LanguageID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarWChar, translation.Value));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, groupId));
                    parms.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, translation.Key));
                }
                else
                {
                    sql = string.Format(@"INSERT INTO LS_AttributeGroupText(AttributeGroupID, LanguageID, DisplayName) VALUES ([AttributeGroupID:], [LanguageID:], [DisplayName:]);");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, groupId));
                    parms.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, translation.Key));
                    parms.Add(new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarWChar, translation.Value));
                }
                   
                _dba.ExecuteDBNonQuery(sql, parms,true);
            }
        }

        /// <summary>
        /// Saves all attributes of a specified attribute group to the database. Saves translations and subattribute-plexes to the database as well.
        /// </summary>
        /// <param name="group">The attribute group wich plex should be stored to the database.</param>
        /// <param name="groupId">The autoincremented database id of the attribute group to be saved.</param>
        private void SaveAttributes(AttributeGroup group, int groupId)
        {
            // Upserts each attribute of the group into LS_Attribute by replication id and points
            // it at groupId. Then it writes the attribute's details and translations. The
            // attribute's own Id is only used for an insert; an update leaves the stored
            // AttributeID as it is.
            foreach (ArticleAttribute attribute in group.Attributes)
            {
                string sql = "SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, attribute.ReplicationId));
                string selectSql = sql;
                var selectParms = parms;

                if (_dba.ExecuteDBQuery(sql, parms,true).Rows.Count > 0)
                {
                    // Top-level attributes are always written with ParentID 0. This is what
                    // separates them from the detail rows that SaveAttributeDetails writes with a
                    // parent id.
                    sql = string.Format(@"UPDATE LS_Attribute SET InternalName = [InternalName:], AttributeGroupID = [AttributeGroupID:], ParentID = 0, AttributeType = [AttributeType:], DataMiningKeywords = [DataMiningKeywords:] WHERE ReplicationID = [ReplicationID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, attribute.LocalizedDisplayName));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, groupId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeType:]", OleDbType.Integer, (int)attribute.Type));
                    parms.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", OleDbType.VarWChar, attribute.DataMiningKeywords));
                    parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, attribute.ReplicationId));
                }
                else
                {
                    sql = string.Format(@"INSERT INTO LS_Attribute(AttributeID, InternalName, AttributeGroupID, ReplicationID, ParentID, AttributeType, DataMiningKeywords) VALUES ([AttributeID:], [InternalName:], [AttributeGroupID:], [ReplicationID:], 0, [AttributeType:], [DataMiningKeywords:]);");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.VarWChar, attribute.Id));
                    parms.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, attribute.LocalizedDisplayName));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, groupId));
                    parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, attribute.ReplicationId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeType:]", OleDbType.Integer, (int)attribute.Type));
                    parms.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", OleDbType.VarWChar, attribute.DataMiningKeywords));
                }

                sql.Replace("'", "'");
                _dba.ExecuteDBNonQuery(sql, parms,true);
                // The select is repeated with the same parameters after the write. Details and
                // translations are saved only if the attribute row can now be found.
                if (_dba.ExecuteDBQuery(selectSql, selectParms, true).Rows.Count > 0)
                {
                    // The parent id and the translation key come from attribute.Id in memory, not
                    // from the AttributeID column of the row just found. Both therefore match the
                    // database only while the two ids agree.
                    int parentId =attribute.Id;
                    this.SaveAttributeDetails(attribute,groupId, parentId);
                    this.SaveAttributeTranslations(attribute, parentId);
                    
                }
                
            }
        }


        /// <summary>
        /// Upserts each detail of an attribute by replication id, with ParentID set to the parent's
        /// id and the given group id. After that it saves the detail's translations. Only one level
        /// is written: details of a detail are not visited.
        /// </summary>
        private void SaveAttributeDetails(ArticleAttribute attribute,int groupId, int parentId)
        {
            foreach(ArticleAttribute attribu in attribute.Details)
            {
                string sql = "SELECT * FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarWChar, attribu.ReplicationId));
                string selectSql = sql;
                var selectParms = parms;
                var detailDt = _dba.ExecuteDBQuery(sql, parms, true);
                if (detailDt.Rows.Count > 0)
                {
                    sql = string.Format(@"UPDATE LS_Attribute SET InternalName = [InternalName:], AttributeGroupID = [AttributeGroupID:], ParentID = [ParentID:], AttributeType = [AttributeType:], DataMiningKeywords = [DataMiningKeywords:] WHERE ReplicationID = [ReplicationId:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, attribu.LocalizedDisplayName));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.VarWChar, groupId));
                    parms.Add(new OleDatabaseCommandParameter("[ParentID:]", OleDbType.VarWChar, parentId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeType:]", OleDbType.VarWChar, (int)attribu.Type));
                    // The DataMiningKeywords written for each detail come from the parent
                    // attribute, not from the detail itself. Every detail of one parent receives
                    // the same keywords.
                    parms.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", OleDbType.VarWChar, attribute.DataMiningKeywords));
                    parms.Add(new OleDatabaseCommandParameter("[ReplicationId:]", OleDbType.VarWChar, attribu.ReplicationId));
                }
                else
                {
                    sql = string.Format(@"INSERT INTO LS_Attribute(AttributeId, InternalName, AttributeGroupID, ReplicationID, ParentID, AttributeType, DataMiningKeywords) VALUES ([AttributeId:], [InternalName:], [AttributeGroupID:], [ReplicationId:], [ParentID:], [AttributeType:], [DataMiningKeywords:]);");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[AttributeId:]", OleDbType.VarWChar, attribu.Id));
                    parms.Add(new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, attribu.LocalizedDisplayName));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.VarWChar, groupId));
                    parms.Add(new OleDatabaseCommandParameter("[ReplicationId:]", OleDbType.VarWChar, attribu.ReplicationId));
                    parms.Add(new OleDatabaseCommandParameter("[ParentID:]", OleDbType.VarWChar, parentId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeType:]", OleDbType.VarWChar, (int)attribu.Type));
                    parms.Add(new OleDatabaseCommandParameter("[DataMiningKeywords:]", OleDbType.VarWChar, attribute.DataMiningKeywords));
                }

                _dba.ExecuteDBNonQuery(sql, parms, true);
                detailDt = _dba.ExecuteDBQuery(selectSql, selectParms, true);
                // Translations of a detail are keyed by the detail's in-memory Id, and only after
                // a re-select confirms its row exists.
                if (detailDt.Rows.Count > 0)
                {
                    var tempId = attribu.Id;
                    this.SaveAttributeTranslations(attribu, tempId);
                }
            }
        }
        /// <summary>
        /// Saves the translations of the specified attribute to the database.
        /// </summary>
        /// <param name="attribute">The attribute which text should be stored to the database.</param>
        /// <param name="attributeId">The autoincremented database id of the attribute to be saved.</param>
        private void SaveAttributeTranslations(ArticleAttribute attribute, int attributeId)
        {
            // Upserts one LS_AttributeText row per (language id, text) pair for the given
            // attribute id. As with group translations, stored languages missing from the list are
            // kept.
            foreach (var translation in attribute.Translations)
            {
                string sql = "SELECT * FROM LS_AttributeText WHERE AttributeID = [AttributeID:] AND LanguageID = [LanguageID:];";
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId));
                parms.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, translation.Key));

                // An existing row for this attribute and language has only its DisplayName
                // rewritten. Otherwise a new row is inserted.
                if (_dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0)
                {
                    sql = "UPDATE LS_AttributeText SET DisplayName = [DisplayName:] WHERE AttributeID = [AttributeID:] AND LanguageID = [LanguageID:];";
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarWChar, translation.Value));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.VarWChar, attributeId));
                    parms.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, translation.Key));
                }
                else
                {
                    sql = string.Format(@"INSERT INTO LS_AttributeText(AttributeID, LanguageID, DisplayName) VALUES ([AttributeID:], [LanguageID:], [DisplayName:]);",
                                        translation.Value.Replace("'", "''"), attributeId, translation.Key);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.VarWChar, attributeId));
                    parms.Add(new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, translation.Key));
                    parms.Add(new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarWChar, translation.Value));
                }
                _dba.ExecuteDBNonQuery(sql, parms, true);
            }
        }

        #endregion

        #region Setters

        /// <summary>
        /// Only acts when called from Dispose() and when the connection state is anything but
        /// Closed. It asks for a rollback. If the rollback throws, it closes the connection
        /// instead, and the exception is not passed on.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && _dba.State != ConnectionState.Closed)
            {
                try
                {
                    _dba.RollBackTransaction();
                }
                catch
                {
                    _dba.CloseDBConnection();
                }

            }
        }

        /// <summary>
        /// Stores a tagged attribute for an article by the presence of a row. A tagged, non-Empty
        /// value updates or inserts a row. An untagged or Empty value deletes an existing row, or
        /// writes nothing if there is none. All of it runs in its own transaction.
        /// </summary>
        private void SaveTaggedAttributeData(TaggedAttributeData attributeData, int articleNodeId)
        {
            _dba.BeginTransaction();

            string sql = "SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            // Whether a value row already exists decides between update and delete, or between
            // insert and doing nothing.
            bool isPersistent = _dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0;
            // The flag becomes 1 for true and 0 for false. Rows are only written when the flag is
            // true, so the stored SingleValue is 1 in practice.
            int converted = Convert.ToInt32(attributeData.IsTagged);
            if (isPersistent)
            {
                // Clearing the tag or emptying the state removes the row, which is how
                // GetTaggedAttributeData later reports null and Empty.
                if (!attributeData.IsTagged || attributeData.DataState == DataState.Empty)
                {
                    sql = string.Format(@"DELETE FROM LS_AttributeValues WHERE AttributeID = {0} AND ArticleNodeId = {1};", attributeData.Id, articleNodeId);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));

                }
                else
                {
                    sql = string.Format(@"UPDATE LS_AttributeValues SET SingleValue = [SingleValue:], DataState = [DataState:], IsDataMined = [IsDataMined:], DataMinerVersion = [DataMinerVersion:] WHERE ArticleNodeId = [ArticleNodeId:] AND AttributeID = [AttributeID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Integer, converted));
                    parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                    parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }

            }
            else
            {
                // With no row and nothing to store, the transaction is ended before returning so
                // it does not stay open on the shared object.
                if (!attributeData.IsTagged || attributeData.DataState == DataState.Empty)
                {
                    _dba.EndTransaction();
                    return;
                }
                else
                {
                    sql = @"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:],[AttributeID:],[SingleValue:],[DataState:],[IsDataMined:],[DataMinerVersion:]);";
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Integer, converted));
                    parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                    parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));
                }
            }
            // The same execute-and-end path serves the delete, update and insert branches.
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Stores a single numeric value for an article as a double in SingleValue. If the state is
        /// Empty, an existing row is deleted and a missing one stays missing. Otherwise the row is
        /// updated or inserted together with DataState, the data-mined flag and the miner version.
        /// </summary>
        private void SaveNumericAttributeData(NumericAttributeData attributeData, int articleNodeId)
        {
            _dba.BeginTransaction();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));

            string sql = "SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            bool isPersistent = _dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0;
            double toBeSaved = attributeData.Value;
            if (isPersistent)
            {
                // Only DataState decides about deletion here. A value of 0 with a non-Empty state
                // is still stored as 0.
                if (attributeData.DataState == DataState.Empty)
                {
                    sql = string.Format(@"DELETE FROM LS_AttributeValues WHERE AttributeID = {0} AND ArticleNodeId = {1};", attributeData.Id, articleNodeId);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));

                }
                else
                {
                    sql = string.Format(@"UPDATE LS_AttributeValues SET SingleValue = [SingleValue:], DataState = [DataState:], IsDataMined = [IsDataMined:], DataMinerVersion = [DataMinerVersion:] WHERE ArticleNodeId = [ArticleNodeId:] AND AttributeID = [AttributeID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Double, toBeSaved));
                    parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                    parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }

            }
            else
            {
                // Nothing stored and nothing to store: end the transaction and leave without a
                // write.
                if (attributeData.DataState == DataState.Empty)
                {
                    _dba.EndTransaction();
                    return;
                }
                else
                {
                    sql = string.Format(@"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:], [AttributeID:], [SingleValue:], [DataState:], [IsDataMined:], [DataMinerVersion:]);");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Double, toBeSaved));
                    parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                    parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));


                }
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Replaces all value rows for the attribute and article with one row per value. The old
        /// rows are deleted first, then each value is inserted with the same DataState, data-mined
        /// flag and miner version. An empty value list therefore leaves the article with no rows
        /// for this attribute.
        /// </summary>
        private void SaveMultipleDiscreteNumericAttributeData(MultipleDiscreteNumericAttributeData attributeData, int articleNodeId)
        {
            _dba.BeginTransaction();
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            // Deleting first makes the write a full replacement. Dropping this step would add new
            // rows next to the old ones, and GetMultipleNumericAttributeData would return both
            // sets.
            sql = string.Format(@"DELETE FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            _dba.ExecuteDBNonQuery(sql, parms, true);

            foreach (double val in attributeData.Values)
            {

                // Formatted with invariant culture, so 1.5 is sent as "1.5" even where the current
                // culture would write "1,5". The text goes into SingleValue as a VarWChar
                // parameter.
                string varAsText = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                sql = string.Format(@"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:], [AttributeID:], [SingleValue:], [DataState:], [IsDataMined:], [DataMinerVersion:]);");
                parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.VarWChar, varAsText));
                parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));
                _dba.ExecuteDBNonQuery(sql, parms, true);

            }
            _dba.EndTransaction();
        }

        /// <summary>
        /// Stores a min/max pair for an article under the same rules as the numeric writer. An
        /// Empty state deletes an existing row or writes nothing. Otherwise the row is updated or
        /// inserted with MinValue and MaxValue.
        /// </summary>
        private void SaveNumericRangeAttributeData(NumericRangeAttributeData attributeData, int articleNodeId)
        {
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            RangeValue values = attributeData.Value;
            // An inverted range is swapped before saving. For example, Min 7 and Max 2 become Min
            // 2 and Max 7, so the stored Min never exceeds the stored Max.
            if (values.Min > values.Max)
            {
                double temp = values.Min;
                values.Min = values.Max;
                values.Max = temp;
            }
            _dba.BeginTransaction();

            sql = "SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];";
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            bool isPersistent = _dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0;
            // Invariant-culture text of both bounds. The insert below writes it straight into the
            // SQL, so a value like 2.5 appears as 2.5 and not 2,5.
            string minAsText = Convert.ToString(values.Min, System.Globalization.CultureInfo.InvariantCulture.NumberFormat), maxAsText = Convert.ToString(values.Max, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            if (isPersistent)
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    sql = string.Format(@"DELETE FROM LS_AttributeValues WHERE AttributeID = {0} AND ArticleNodeId = {1};", attributeData.Id, articleNodeId);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }
                else
                {
                    sql = string.Format(@"UPDATE LS_AttributeValues SET MinValue = [MinValue:], MaxValue = [MaxValue:], DataState = [DataState:], IsDataMined = [IsDataMined:], DataMinerVersion = [DataMinerVersion:] WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [AttributeID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[MinValue:]", OleDbType.Double, values.Min));
                    parms.Add(new OleDatabaseCommandParameter("[MaxValue:]", OleDbType.Double, values.Max));

                    parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                    parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeID:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }
            }
            else
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    _dba.EndTransaction();
                    return;
                }
                else
                {
                    // Unlike the other inserts, the values are placed into the SQL text by
                    // position: node id, attribute id, min, max, state, mined flag (1 or 0) and
                    // miner version.
                    sql = string.Format(@"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, MinValue, MaxValue, DataState, IsDataMined, DataMinerVersion) VALUES ({0},{1},{2},{3},{4},{5},{6});",
                                                 articleNodeId, attributeData.Id, minAsText, maxAsText, (int)attributeData.DataState, (attributeData.IsDataMined ? 1 : 0), attributeData.DataMinerVersion);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[MinValue:]", OleDbType.Double, values.Min));
                    parms.Add(new OleDatabaseCommandParameter("[MaxValue:]", OleDbType.Double, values.Max));

                    parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                    parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                    parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));

                }
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Stores a string value for an article by deleting any existing row and then inserting a
        /// fresh one when the value is not null or empty. A null or empty string therefore clears
        /// the stored value, whatever DataState says.
        /// </summary>
        private void SaveTextualAttributeData(TextualAttributeData attributeData, int articleNodeId)
        {
            _dba.BeginTransaction();
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));

            sql = string.Format(@"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            // The parameter collection built above serves both the existence check and the delete,
            // because both filter on the same two ids.
            if (_dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0)
            {
                string deleteStatement = string.Format(@"DELETE FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:] ;");
                _dba.ExecuteDBNonQuery(deleteStatement, parms, true);
            }
            // An empty or null value ends after the delete, leaving no row.
            // GetTextualAttributeData then reports null and Empty.
            if (string.IsNullOrEmpty(attributeData.Value))
            {
                _dba.EndTransaction();
                return;
            }
            else
            {
                sql = @"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, TextValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:],[AttributeID:],[TextValue:],[DataState:],[IsDataMined:],[DataMinerVersion:]);";
                parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
                parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                parms.Add(new OleDatabaseCommandParameter("[TextValue:]", OleDbType.VarWChar, attributeData.Value));
                parms.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, (int)attributeData.DataState));
                parms.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, attributeData.IsDataMined ? 1 : 0));
                parms.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, attributeData.DataMinerVersion));
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Returns the DataState stored in the first value row for the attribute and article, or
        /// Empty if there is none. The read runs in its own transaction on the shared object.
        /// </summary>
        public DataState GetAttributeDateState(ArticleAttribute attribute, int articleNodeId)
        {
            _dba.BeginTransaction();
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attribute.Id));
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            sql = string.Format(@"SELECT * FROM LS_AttributeValues WHERE AttributeID = [AttributeID:] AND ArticleNodeId = [ArticleNodeId:];");
            var dt = _dba.ExecuteDBQuery(sql, parms, true);
            _dba.EndTransaction();

            if (dt.Rows.Count == 0)
            {
                return DataState.Empty;
            }

            return (DataState)dt.Rows[0]["DataState"];
        }

        #endregion

        #region Templating


        /// <summary>
        /// Loads every row of LS_Attribute as a definition without values, top-level and detail
        /// attributes alike. Each row causes two further queries.
        /// </summary>
        public List<ArticleAttribute> GetAttributeList()
        {
            List<ArticleAttribute> retVal = new List<ArticleAttribute>();
            var dt = _dba.ExecuteDBQuery("SELECT * FROM LS_Attribute;", null, true);

            foreach (DataRow row in dt.Rows)
            {
                retVal.Add(this.GetLocalizedAttributeInitData(row["ReplicationId"].ToString()));
            }
            return retVal;
        }

        /// <summary>
        /// Same list as the overload without an article, but each attribute carries this article's
        /// value and stored DataState through the typed readers.
        /// </summary>
        public List<ArticleAttribute> GetAttributeList(int articleId)
        {
            List<ArticleAttribute> retVal = new List<ArticleAttribute>();
            var dt = _dba.ExecuteDBQuery("SELECT * FROM LS_Attribute;", null, true);

            foreach (DataRow row in dt.Rows)
            {
                retVal.Add(this.GetLocalizedAttributeInitData(row["ReplicationId"].ToString(),articleId));
            }
            return retVal;
        }

        /// <summary>
        /// Copies every value row of one article to another, column by column, including nulls,
        /// DataState, data-mined flag and miner version. Rows the target article already has are
        /// not removed first, so copying onto an article with values adds to them.
        /// </summary>
        public void CopyAttributes(int oldArticleId, int newArticleId)
        {
            var parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, oldArticleId));
            var dt = _dba.ExecuteDBQuery("SELECT * FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeID:]", parms, true);
            foreach (DataRow row in dt.Rows)
            {
                // One insert per source row. Multiple numeric attributes, which have several rows,
                // are copied row by row.
                string insert = string.Format(@"INSERT INTO LS_AttributeValues (ArticleNodeId, AttributeID, TextValue, MinValue, MaxValue, SingleValue, DataState, IsDataMined, DataMinerVersion) VALUES ([ArticleNodeId:],[AttributeID:],[TextValue:],[MinValue:],[MaxValue:],[SingleValue:],[DataState:],[IsDataMined:],[DataMinerVersion:]);");
                var parms2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms2.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, newArticleId));
                parms2.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, row["AttributeID"]));
                parms2.Add(new OleDatabaseCommandParameter("[TextValue:]", OleDbType.VarWChar, row["TextValue"]));
                parms2.Add(new OleDatabaseCommandParameter("[MinValue:]", OleDbType.Double, row["MinValue"]));
                parms2.Add(new OleDatabaseCommandParameter("[MaxValue:]", OleDbType.Double, row["MaxValue"]));
                parms2.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Double, row["SingleValue"]));
                parms2.Add(new OleDatabaseCommandParameter("[DataState:]", OleDbType.Integer, row["DataState"]));
                parms2.Add(new OleDatabaseCommandParameter("[IsDataMined:]", OleDbType.Integer, row["IsDataMined"]));
                parms2.Add(new OleDatabaseCommandParameter("[DataMinerVersion:]", OleDbType.Integer, row["DataMinerVersion"]));
                _dba.ExecuteDBNonQuery(insert, parms2, true);
            }
        }

        /// <summary>
        /// Removes every attribute value row of the article in a single statement. Definitions and
        /// templates are not touched.
        /// </summary>
        public void DeleteAttributes(int articleNodeId)
        {
            var parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            string sql = "DELETE FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeId:]";
            _dba.ExecuteDBNonQuery(sql, parms, true);
        }

        /// <summary>
        /// Inserts a template row with an empty name and returns an AttributeTemplate built on the
        /// id the database assigned. Naming and content are added later through SaveTemplate.
        /// </summary>
        public AttributeTemplate CreateTemplate()
        {
            _dba.BeginTransaction();
            string sql = "INSERT INTO LS_AttributeTemplate (Name) values ('');";
            _dba.ExecuteDBNonQuery(sql, null, true);
            // @@IDENTITY returns the last identity value generated on the connection. It is read
            // right after the insert and inside the same transaction, so it returns the id of the
            // row just created.
            int id = ((int)_dba.ExecuteDBQuery("SELECT @@IDENTITY;", null, true).Rows[0][0]);
            _dba.EndTransaction();
            return new AttributeTemplate(id);
        }

        /// <summary>
        /// Maps each template id to its name for every LS_AttributeTemplate row, inside its own
        /// transaction. A DBNull name becomes an empty string through ToString.
        /// </summary>
        public Dictionary<int, string> GetTemplateHeaderList()
        {
            Dictionary<int, string> retVal = new Dictionary<int, string>();
            string sql = "SELECT * FROM LS_AttributeTemplate;";
            _dba.BeginTransaction();
            foreach (DataRow row in _dba.ExecuteDBQuery(sql, null, true).Rows)
            {
                int id = (int)row["TemplateId"];
                string text = row["Name"].ToString();
                // Dictionary.Add throws ArgumentException if the same TemplateId were returned
                // twice.
                retVal.Add(id, text);
            }
            _dba.EndTransaction();
            return retVal;
        }

        /// <summary>
        /// Returns the id and name of one template. The id is placed into the SQL text as an
        /// integer.
        /// </summary>
        public KeyValuePair<int,string> GetTemplateHeader(int id)
        {
            string sql = string.Format("SELECT * FROM LS_AttributeTemplate WHERE TemplateId = {0};", id);
            // Rows[0] throws IndexOutOfRangeException when no template has this id, so
            // LoadTemplate fails the same way for an unknown id.
            DataRow dr= _dba.ExecuteDBQuery(sql, null, true).Rows[0];
            return new KeyValuePair<int, string>((int)dr["TemplateId"], dr["Name"].ToString());
        }

        /// <summary>
        /// Builds a template holding every attribute in LS_Attribute, each filled with the value
        /// stored for this template. Attributes without a template value come back Empty. The
        /// header is read first, so an unknown id fails before any attribute is loaded.
        /// </summary>
        public AttributeTemplate LoadTemplate(int id)
        {
            var header = this.GetTemplateHeader(id);
            var retVal = new AttributeTemplate(header.Key);
            retVal.Name = header.Value;
            // Marks the loaded template as already persisted.
            retVal.Saved = true;
            
            // All attribute definitions are loaded, not only those with template values. The
            // template therefore always lists the full attribute set.
            string parentQuery = "SELECT * FROM LS_Attribute;";
            var parents=_dba.ExecuteDBQuery(parentQuery, null, true);
            
            foreach (DataRow parentRow in parents.Rows)
            {
                ArticleAttribute attr = this.GetLocalizedAttributeInitData(parentRow["ReplicationId"].ToString());


                // Same dispatch as the per-article load, but each reader queries
                // LS_AttributeTemplateValues by template id. A value found there is reported as
                // ConfirmedChange.
                switch (attr.Type)
                {
                    case AttributeType.Tagged:
                        attr = this.GetTaggedAttributeTemplateData(attr, retVal.Id);
                        break;
                    case AttributeType.Numeric:
                        attr = this.GetNumericAttributeTemplateData(attr, retVal.Id);
                        break;
                    case AttributeType.MultipleNumeric:
                        attr = this.GetMultipleNumericAttributeTemplateData(attr, retVal.Id);
                        break;
                    case AttributeType.Range:
                        attr = this.GetRangeAttributeTemplateData(attr, retVal.Id);
                        break;
                    case AttributeType.String:
                        attr = this.GetTextualAttributeTemplateData(attr, retVal.Id);
                        break;
                    default:
                        break;
                }
                retVal.Attributes.Add(attr);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the template's text for the attribute. The template value table holds no
        /// DataState, so a found row always yields ConfirmedChange, and a missing row gives null
        /// and Empty.
        /// </summary>
        private ArticleAttribute GetTextualAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attribute.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                attribute.Data = ((string)dt.Rows[0]["TextValue"]);
                attribute.DataState = DataState.ConfirmedChange;
            }
            else
            {
                attribute.Data = null;
                attribute.DataState = DataState.Empty;

            }
            return new TextualAttributeData(attribute);
        }

        /// <summary>
        /// Collects every SingleValue row of the template for the attribute into a list. The state
        /// becomes ConfirmedChange once at least one row is found and stays Empty for none, in
        /// which case Data is an empty list.
        /// </summary>
        private ArticleAttribute GetMultipleNumericAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attribute.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            List<double> allValues = new List<double>();
            attribute.DataState = DataState.Empty;
            foreach (DataRow row in dt.Rows)
            {
                allValues.Add(Convert.ToDouble(row["SingleValue"]));
                attribute.DataState = DataState.ConfirmedChange;
            }

            attribute.Data = allValues;

            return new MultipleDiscreteNumericAttributeData(attribute);
        }

        private ArticleAttribute GetNumericAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attribute.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                attribute.Data = Convert.ToDouble(dt.Rows[0]["SingleValue"]);
                attribute.DataState = DataState.ConfirmedChange;
            }
            else
            {
                attribute.Data = 0;
                attribute.DataState = DataState.Empty;

            }
            return new NumericAttributeData(attribute);
        }

        /// <summary>
        /// Any nonzero SingleValue reads as true. With no row, Data is null and the state Empty,
        /// matching how the tagged template writer deletes rows for untagged values.
        /// </summary>
        private ArticleAttribute GetTaggedAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            string sql;
            sql = string.Format(@"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];");
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attribute.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                attribute.Data = Convert.ToBoolean(dt.Rows[0]["SingleValue"]);
                attribute.DataState = DataState.ConfirmedChange;
            }
            else
            {
                attribute.Data = null;
                attribute.DataState = DataState.Empty;

            }
            return new TaggedAttributeData(attribute);
        }

        /// <summary>
        /// Reads MinValue and MaxValue of the first template row into a RangeValue and marks it
        /// ConfirmedChange. Without a row it gives null and Empty. The same object is returned,
        /// without rewrapping.
        /// </summary>
        private ArticleAttribute GetRangeAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            string sql;
            sql = "SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("AttributeID:", OleDbType.Integer, attribute.Id));
            parms.Add(new OleDatabaseCommandParameter("TemplateId:", OleDbType.Integer, templateId));
            DataTable dt = _dba.ExecuteDBQuery(sql, parms, true);
            if (dt.Rows.Count > 0)
            {
                RangeValue range = new RangeValue();
                range.Min = Convert.ToDouble(dt.Rows[0]["MinValue"]);
                range.Max = Convert.ToDouble(dt.Rows[0]["MaxValue"]);
                attribute.Data = range;
                attribute.DataState = DataState.ConfirmedChange;
            }
            else
            {
                attribute.Data = null;
                attribute.DataState = DataState.Empty;

            }
            return attribute;
        }

        /// <summary>
        /// Renames the template in one transaction. Then it writes each attribute through
        /// SaveAttributeTemplateData, where every typed writer runs its own transaction. A failure
        /// partway leaves the name and any attributes already written in place.
        /// </summary>
        public void SaveTemplate(AttributeTemplate template)
        {
            string sql;
            sql = "Update LS_AttributeTemplate SET Name=[Name:] WHERE TemplateID=[TemplateID:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // A null name is stored as an empty string, the same value CreateTemplate starts with.
            parms.Add(new OleDatabaseCommandParameter("[Name:]", OleDbType.VarWChar, template.Name ?? string.Empty));
            parms.Add(new OleDatabaseCommandParameter("[TemplateID:]", OleDbType.Integer, template.Id));
            _dba.BeginTransaction();
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
            // Every attribute is written. Unlike SaveAttributeData, there is no check that skips
            // Unchanged attributes.
            foreach (ArticleAttribute att in template.Attributes)  
            {
                this.SaveAttributeTemplateData(att, template.Id);
            }
        }

        /// <summary>
        /// Deletes by the template's id through the integer overload.
        /// </summary>
        public void DeleteTemplate(AttributeTemplate template)
        {
            DeleteTemplate(template.Id);
        }

        /// <summary>
        /// Deletes the template's value rows and then its header row, both in one transaction. An
        /// id with no template runs both statements with no effect.
        /// </summary>
        public void DeleteTemplate(int id)
        {
            string sql, action;
            sql = string.Format("DELETE FROM LS_AttributeTemplate WHERE TemplateID={0};", id);
            action = string.Format("DELETE FROM LS_AttributeTemplateValues WHERE TemplateID={0};", id);
            _dba.BeginTransaction();
            // Value rows are removed before the header, so no values remain for a template id that
            // has no header row.
            _dba.ExecuteDBNonQuery(action, null, true);
            _dba.ExecuteDBNonQuery(sql, null, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Dispatches one attribute to the template writer for its type and returns true. It
        /// returns false only for an unknown type. The attribute's state is not checked here.
        /// </summary>
        public bool SaveAttributeTemplateData(ArticleAttribute attribute, int templateId)
        {
            switch (attribute.Type)
            {
                case AttributeType.Tagged:
                    this.SaveTaggedAttributeTemplateData(new TaggedAttributeData(attribute), templateId);
                    break;
                case AttributeType.Numeric:
                    this.SaveNumericAttributeTemplateData(new NumericAttributeData(attribute), templateId);
                    break;
                case AttributeType.MultipleNumeric:
                    this.SaveMultipleDiscreteNumericAttributeTemplateData(new MultipleDiscreteNumericAttributeData(attribute), templateId);
                    break;
                case AttributeType.Range:
                    this.SaveNumericRangeAttributeTemplateData(new NumericRangeAttributeData(attribute), templateId);
                    break;
                case AttributeType.String:
                    this.SaveTextualAttributeTemplateData(new TextualAttributeData(attribute), templateId);
                    break;
                default:
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Replaces the template's text for the attribute: any existing row is deleted, and a row
        /// is inserted only for a non-empty value. A null or empty string clears it.
        /// </summary>
        private void SaveTextualAttributeTemplateData(TextualAttributeData attributeData, int templateId)
        {
            _dba.BeginTransaction();
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));

            sql = string.Format(@"SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];");
            if (_dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0)
            {
                string deleteStatement = string.Format(@"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:] ;");
                _dba.ExecuteDBNonQuery(deleteStatement, parms, true);
            }
            if (string.IsNullOrEmpty(attributeData.Value))
            {
                _dba.EndTransaction();
                return;
            }
            else
            {
                sql = @"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, TextValue) VALUES ([TemplateId:],[AttributeID:],[TextValue:]);";
                parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                parms.Add(new OleDatabaseCommandParameter("[TextValue:]", OleDbType.VarWChar, attributeData.Value));
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Stores a template number as a double. An Empty state deletes an existing row or writes
        /// nothing, otherwise the row is updated or inserted. Only SingleValue is written, with no
        /// state or miner columns.
        /// </summary>
        private void SaveNumericAttributeTemplateData(NumericAttributeData attributeData, int templateId)
        {
            _dba.BeginTransaction();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));

            string sql = "SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            bool isPersistent = _dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0;
            double toBeSaved = attributeData.Value;
            if (isPersistent)
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    sql = string.Format(@"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = {0} AND TemplateId = {1};", attributeData.Id, templateId);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }
                else
                {
                    sql = string.Format(@"UPDATE LS_AttributeTemplateValues SET SingleValue = [SingleValue:] WHERE TemplateId = [TemplateId:] AND AttributeID = [AttributeID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Double, toBeSaved));
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }

            }
            else
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    _dba.EndTransaction();
                    return;
                }
                else
                {
                    sql = string.Format(@"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, SingleValue) VALUES ([TemplateId:], [AttributeID:], [SingleValue:]);");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Double, toBeSaved));


                }
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Stores a template min/max pair after swapping an inverted range. For example, Min 9 and
        /// Max 3 are saved as 3 and 9. Deletion and the no-write case depend only on an Empty
        /// state.
        /// </summary>
        private void SaveNumericRangeAttributeTemplateData(NumericRangeAttributeData attributeData, int templateId)
        {
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            RangeValue values = attributeData.Value;
            if (values.Min > values.Max)
            {
                double temp = values.Min;
                values.Min = values.Max;
                values.Max = temp;
            }
            _dba.BeginTransaction();

            sql = "SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            bool isPersistent = _dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0;
            string minAsText = Convert.ToString(values.Min, System.Globalization.CultureInfo.InvariantCulture.NumberFormat), maxAsText = Convert.ToString(values.Max, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            if (isPersistent)
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    sql = string.Format(@"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = {0} AND TemplateId = {1};", attributeData.Id, templateId);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }
                else
                {
                    sql = string.Format(@"UPDATE LS_AttributeTemplateValues SET MinValue = [MinValue:], MaxValue = [MaxValue:] WHERE TemplateId = [TemplateId:]  AND AttributeID = [AttributeID:] ;");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[MinValue:]", OleDbType.Double, values.Min));
                    parms.Add(new OleDatabaseCommandParameter("[MaxValue:]", OleDbType.Double, values.Max));
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }
            }
            else
            {
                if (attributeData.DataState == DataState.Empty)
                {
                    _dba.EndTransaction();
                    return;
                }
                else
                {
                    // Inserts with the bounds written into the SQL text as invariant-culture
                    // numbers, next to the template and attribute ids.
                    sql = string.Format(@"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, MinValue, MaxValue) VALUES ({0},{1},{2},{3});",
                                                 templateId, attributeData.Id, minAsText, maxAsText);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[MinValue:]", OleDbType.Double, values.Min));
                    parms.Add(new OleDatabaseCommandParameter("[MaxValue:]", OleDbType.Double, values.Max));
                }
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Replaces all template rows for the attribute with one row per value. The inserts only
        /// happen when the state is not Empty, so an Empty attribute ends with no rows while the
        /// delete still runs.
        /// </summary>
        private void SaveMultipleDiscreteNumericAttributeTemplateData(MultipleDiscreteNumericAttributeData attributeData, int templateId)
        {
            _dba.BeginTransaction();
            string sql;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms;
            sql = string.Format(@"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];");
            parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            _dba.ExecuteDBNonQuery(sql, parms, true);

            foreach (double val in attributeData.Values)
            {
                // Checked per value, but the state is the same for every value: either all values
                // are written or none are.
                if (attributeData.DataState != DataState.Empty)
                {
                    string varAsText = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    sql = string.Format(@"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, SingleValue) VALUES ([TemplateId:], [AttributeID:], [SingleValue:]);");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.VarWChar, varAsText));
                    _dba.ExecuteDBNonQuery(sql, parms, true);
                }
            }
            _dba.EndTransaction();
        }

        /// <summary>
        /// Stores a tagged template value by the presence of a row, as the article version does.
        /// Tagged and non-Empty updates or inserts SingleValue 1. Untagged or Empty deletes the row
        /// or writes nothing.
        /// </summary>
        private void SaveTaggedAttributeTemplateData(TaggedAttributeData attributeData, int templateId)
        {
            _dba.BeginTransaction();

            string sql = "SELECT * FROM LS_AttributeTemplateValues WHERE AttributeID = [AttributeID:] AND TemplateId = [TemplateId:];";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
            parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
            bool isPersistent = _dba.ExecuteDBQuery(sql, parms, true).Rows.Count > 0;
            int converted = Convert.ToInt32(attributeData.IsTagged);
            if (isPersistent)
            {
                if (!attributeData.IsTagged || attributeData.DataState == DataState.Empty)
                {
                    sql = string.Format(@"DELETE FROM LS_AttributeTemplateValues WHERE AttributeID = {0} AND TemplateId = {1};", attributeData.Id, templateId);
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));

                }
                else
                {
                    sql = string.Format(@"UPDATE LS_AttributeTemplateValues SET SingleValue = [SingleValue:] WHERE TemplateID = [TemplateID:] AND AttributeID = [AttributeID:];");
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Integer, converted));
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                }

            }
            else
            {
                if (!attributeData.IsTagged || attributeData.DataState == DataState.Empty)
                {
                    _dba.EndTransaction();
                    return;
                }
                else
                {
                    sql = @"INSERT INTO LS_AttributeTemplateValues (TemplateId, AttributeID, SingleValue) VALUES ([TemplateId:],[AttributeID:],[SingleValue:]);";
                    parms = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    parms.Add(new OleDatabaseCommandParameter("[TemplateId:]", OleDbType.Integer, templateId));
                    parms.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeData.Id));
                    parms.Add(new OleDatabaseCommandParameter("[SingleValue:]", OleDbType.Integer, converted));
                }
            }
            _dba.ExecuteDBNonQuery(sql, parms, true);
            _dba.EndTransaction();
        }

        /// <summary>
        /// Writes each template attribute as a value of the given article through
        /// SaveAttributeData. Each call runs its own transaction. Attributes as loaded by
        /// LoadTemplate are ConfirmedChange or Empty, never Unchanged, so none of them is skipped,
        /// and the Empty ones reach the typed writers that clear values.
        /// </summary>
        public void AssignTemplate(AttributeTemplate template, int articleId)
        {
            foreach (var att in template.Attributes)
            {
                this.SaveAttributeData(att,articleId);
            }
        }

        #endregion
    }

    #endregion
}
