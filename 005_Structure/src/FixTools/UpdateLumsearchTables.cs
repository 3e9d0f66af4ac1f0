/*
 * Rebuilds the LUMsearch metadata tables of a product database from a template database while
 * keeping the per-article values in LS_AttributeValues. FixIssue runs five steps in a fixed order.
 * First it records, for each value row, the article, the attribute and that attribute's
 * ReplicationID from the old LS_Attribute table. It then drops and recreates the metadata tables,
 * copies groups and attributes with their texts from the template, rewrites each value's
 * AttributeID to the template's ID for the same ReplicationID, and finally ensures an index on
 * ArticleNodeID. Each step catches its own exceptions and appends them to the caller's error list,
 * so a failed step does not stop the later ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    /// <summary>
    /// Fix to update lumsearch tables to latest structure.
    /// </summary>
    internal class UpdateLumsearchTables : IIssueFixer
    {
        /// <summary>
        /// This is the caller's list; errors are appended to it, and nothing here clears it.
        /// </summary>
        private readonly List<ErrorItem> _errors;
        /// <summary>
        /// Read only by FillLumSearchTables, which opens a separate DBA on this path.
        /// </summary>
        private readonly string _pathToTemplateDatabase;

        #region Public Methods

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="pathToTemplateDatabase">Path to template database, which is used to get correct LUMsearch tables for update.</param>
        /// <param name="errors">To add error information.</param>
        public UpdateLumsearchTables(string pathToTemplateDatabase, List<ErrorItem> errors)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
            _errors = errors;
        }

        /// <summary>
        /// Performs the fix.
        /// </summary>
        /// <param name="pathToDatabaseToUpdate">Database to update.</param>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var productDba = new DBA(pathToDatabaseToUpdate);
            productDba.OpenDBConnection();
            List<Tuple<int, int, string>> lsAttributeValues;
            // This must run before CreateLumSearchTables, because the ReplicationIDs come from the
            // old LS_Attribute table that is dropped there. The tuples are what link each value to
            // its attribute across the ID change.
            ReadOldLsAttributeValues(productDba, out lsAttributeValues);
            CreateLumSearchTables(productDba);
            FillLumSearchTables(productDba, _pathToTemplateDatabase);
            // This step depends on the new LS_Attribute rows from the copy. If the copy failed,
            // the lookups find no rows and the values keep their old IDs.
            MapLsAttributeValues(productDba, lsAttributeValues);
            SetIndexForLumsearchValues(productDba);
            productDba.CloseDBConnection();
        }

        /// <summary>
        /// Determines, if update is required.
        /// </summary>
        /// <returns>True, if update is required, else false.</returns>
        public bool UpdateRequired()
        {
            var updateRequired = false;

            if (Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.6.0"))
                updateRequired = true;

            return updateRequired;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs one ReplicationID lookup per value row. Rows whose AttributeID has no LS_Attribute
        /// row are left out and so are never remapped. On an exception, the tuples gathered so far
        /// are still returned. For example, a row for article 500 with attribute 1034, whose
        /// LS_Attribute row has ReplicationID "R", yields (500, 1034, "R").
        /// </summary>
        private void ReadOldLsAttributeValues(DBA productDba, out List<Tuple<int, int, string>> lsAttributeValues)
        {
            var result = new List<Tuple<int, int, string>>();
            try
            {
                const string readOldLsAttributeValues = "SELECT ArticleNodeID, AttributeID FROM LS_AttributeValues;";
                var dataTable = productDba.ExecuteDBQuery(readOldLsAttributeValues);
                foreach (DataRow lsValueRow in dataTable.Rows)
                {
                    var articleId = Convert.ToInt32(lsValueRow[0]);
                    var attributeId = Convert.ToInt32(lsValueRow[1]);

                    const string getReplicationIdByAttributeId = "SELECT ReplicationID FROM LS_Attribute WHERE AttributeID = [AttributeID:];";
                    var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId)
                    };
                    var attributeDataTable = productDba.ExecuteDBQuery(getReplicationIdByAttributeId, parameters);

                    if (attributeDataTable.Rows.Count <= 0) continue;
                    // The ReplicationID is kept as text. If several LS_Attribute rows share the
                    // ID, only the first one returned is used.
                    var replicationId = attributeDataTable.Rows[0][0].ToString();
                    result.Add(new Tuple<int, int, string>(articleId, attributeId, replicationId));
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in ReadOldLsAttributeValues()."));
            }

            lsAttributeValues = result;
        }

        /// <summary>
        /// Creates lumsearch tables
        /// </summary>
        /// <param name="dba">Database to save created tables.</param>
        private void CreateLumSearchTables(DBA dba)
        {
            try
            {
                var existingTablesList = new List<string>();

                // In the OLE DB Tables schema the fourth restriction is the table type, so only
                // user tables are listed. Item 2 of each schema row is the table name.
                string[] testarray = { null, null, null, "TABLE" };
                var existingTables = dba.OleDbConnection.GetSchema("Tables", testarray);
                existingTablesList.AddRange(existingTables.Rows.Cast<DataRow>().Select(row => row.ItemArray[2].ToString()));

                // Each of the six metadata tables is dropped only if present, so a database that
                // lacks some of them still reaches the CREATE statements.
                if (existingTablesList.Contains("LS_Attribute"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_Attribute;");

                if (existingTablesList.Contains("LS_AttributeText"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeText;");

                if (existingTablesList.Contains("LS_AttributeGroup"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeGroup;");

                if (existingTablesList.Contains("LS_AttributeGroupText"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeGroupText;");

                if (existingTablesList.Contains("LS_AttributeTemplate"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeTemplate;");

                if (existingTablesList.Contains("LS_AttributeTemplateValues"))
                    dba.ExecuteDBNonQuery("DROP TABLE LS_AttributeTemplateValues;");

                // All six tables are recreated empty. FillLumSearchTables refills the group, group
                // text, attribute and attribute text tables, while the two template tables stay
                // empty.
                dba.ExecuteDBNonQuery("CREATE TABLE LS_Attribute (AttributeID Long, AttributeGroupId Long, ReplicationId VarChar(255), InternalName VarChar(255), ParentId Long, AttributeType Long, DataMiningKeywords VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeText (AttributeID Long, LanguageID Long, DisplayName VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeGroup (AttributeGroupID Long, ReplicationId VarChar(255), InternalName VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeGroupText (AttributeGroupID Long, LanguageID Long, DisplayName VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeTemplate (TemplateId Counter, Name VarChar(255));");
                dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeTemplateValues (TemplateId Long, AttributeID Long, TextValue VarChar(255), MinValue Double, MaxValue Double, SingleValue Double);");
                // LS_AttributeValues is not in the drop list because it holds the per-article
                // values read earlier; it is created only when missing.
                if (!existingTablesList.Contains("LS_AttributeValues"))
                    dba.ExecuteDBNonQuery("CREATE TABLE LS_AttributeValues (ArticleNodeId Long, AttributeID Long, TextValue Text, MinValue Double, MaxValue Double, SingleValue Double, DataState Long, IsDataMined Long, DataMinerVersion Long);");

                try
                {
                    // Probes for the two newer columns, and adds them if the select throws. A
                    // table created just above already has them, so the probe succeeds.
                    dba.ExecuteDBQuery("SELECT IsDataMined, DataMinerVersion FROM LS_AttributeValues;");
                }
                catch (Exception)
                {
                    dba.ExecuteDBNonQuery("ALTER TABLE LS_AttributeValues ADD IsDataMined long, DataMinerVersion long;");
                }
            }
            catch (Exception ex)
            {
                // A failure in any DROP or CREATE ends this step at that point, so some tables may
                // already be dropped and not recreated. The later steps still run.
                _errors.Add(new ErrorItem(ex, "Exception occured in CreateLumSearchTables()."));
            }
        }

        /// <summary>
        /// Fills lumsearch tables
        /// </summary>
        /// <param name="productDba">Database to fill lumsearch tabels.</param>
        private void FillLumSearchTables(DBA productDba, string templateDatabase)
        {
            // This DBA is built from the template path passed in; each copy helper opens it and
            // closes it again.
            var templateDba = new DBA(templateDatabase);

            try
            {
                // Each helper catches its own exceptions, so an error in the group copy does not
                // stop the attribute copy. This catch only sees failures outside the helpers.
                UpdateLsGroupsTable(productDba, templateDba);
                UpdateLsAttributesTable(productDba, templateDba);
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in FillLumSearchTables()."));
            }
            finally
            {
                // The template connection is closed even when an exception escaped the helpers.
                templateDba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Copies every attribute group and its display texts from the template into the emptied
        /// product tables, keeping the template's IDs unchanged so group references stay
        /// consistent. An exception ends the copy and is added to the error list.
        /// </summary>
        private void UpdateLsGroupsTable(DBA productDatabaseAccess, DBA templateDba)
        {
            var availableAttributeReplicationIds = new List<string>();
            try
            {
                // Opens the product connection although FixIssue already opened it. Both
                // connections are closed in finally, so UpdateLsAttributesTable has to open them
                // again.
                productDatabaseAccess.OpenDBConnection();
                templateDba.OpenDBConnection();

                const string selectAllFromAttributeGroup = "SELECT * FROM LS_AttributeGroup";
                var templateDt = templateDba.ExecuteDBQuery(selectAllFromAttributeGroup);

                var existingProductDt = productDatabaseAccess.ExecuteDBQuery(selectAllFromAttributeGroup);
                foreach (DataRow row in existingProductDt.Rows)
                    availableAttributeReplicationIds.Add(Convert.ToString(row["ReplicationID"]));

                foreach (DataRow attributeGroupRow in templateDt.Rows)
                {
                    const string insertAttributeGroup = "INSERT INTO LS_AttributeGroup (AttributeGroupID, ReplicationID, InternalName) VALUES ([AttributeGroupID:], [ReplicationID:], [InternalName:]);";
                    var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, attributeGroupRow["AttributeGroupID"]),
                        new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarChar, attributeGroupRow["ReplicationID"]),
                        new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarChar, attributeGroupRow["InternalName"])
                    };
                    productDatabaseAccess.ExecuteDBNonQuery(insertAttributeGroup, parameters);
                    // Texts are read from the template by group ID and inserted with the IDs from
                    // each text row, one insert per text row.
                    const string selectTexts = "SELECT * FROM LS_AttributeGroupText WHERE AttributeGroupID = [AttributeGroupId:];";
                    const string insertAttributeGroupText = "INSERT INTO LS_AttributeGroupText (AttributeGroupID, LanguageID, DisplayName) VALUES ([AttributeGroupID:], [LanguageID:], [DisplayName:]);";
                    var textParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("[AttributeGroupId:]", OleDbType.Integer, attributeGroupRow["AttributeGroupID"])
                    };
                    var groupTextsDataTable = templateDba.ExecuteDBQuery(selectTexts, textParameters);

                    foreach (DataRow attributeText in groupTextsDataTable.Rows)
                    {
                        var insertTextPatamters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        {
                            new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, attributeText["AttributeGroupID"]),
                            new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, attributeText["LanguageID"]),
                            new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarChar, attributeText["DisplayName"])
                        };
                        productDatabaseAccess.ExecuteDBNonQuery(insertAttributeGroupText, insertTextPatamters);
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in UpdateLsGroupsTable()."));
            }
            finally
            {
                productDatabaseAccess.CloseDBConnection();
                templateDba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Copies every attribute and its texts from the template, keeping template AttributeIDs;
        /// MapLsAttributeValues depends on these rows being present. An exception ends the copy
        /// and is added to the error list.
        /// </summary>
        private void UpdateLsAttributesTable(DBA productDatabaseAccess, DBA templateDba)
        {
            var availableAttributeReplicationIds = new List<string>();
            try
            {
                // Same open-and-close pattern as the group copy. The product connection is closed
                // afterwards, which is why MapLsAttributeValues opens it again.
                productDatabaseAccess.OpenDBConnection();
                templateDba.OpenDBConnection();

                const string selectAllFromAttributes = "SELECT * FROM LS_Attribute;";
                const string insertAttribute = "INSERT INTO LS_Attribute (AttributeID, AttributeGroupID, ReplicationID, InternalName, ParentID, AttributeType, DataMiningKeywords) VALUES ([AttributeID:], [AttributeGroupID:], [ReplicationID:], [InternalName:], [ParentID:], [AttributeType:], [DataMiningKeywords:]);";

                var templateDt = templateDba.ExecuteDBQuery(selectAllFromAttributes);

                var existingProductDt = productDatabaseAccess.ExecuteDBQuery(selectAllFromAttributes);

                foreach (DataRow row in existingProductDt.Rows)
                    availableAttributeReplicationIds.Add(Convert.ToString(row["ReplicationID"]));

                foreach (DataRow attributeRow in templateDt.Rows)
                {
                    var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeRow["AttributeID"]),
                        new OleDatabaseCommandParameter("[AttributeGroupID:]", OleDbType.Integer, attributeRow["AttributeGroupID"]),
                        new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarChar, attributeRow["ReplicationID"]),
                        new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarChar, attributeRow["InternalName"]),
                        new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, attributeRow["ParentID"]),
                        new OleDatabaseCommandParameter("[AttributeType:]", OleDbType.Integer, attributeRow["AttributeType"]),
                        new OleDatabaseCommandParameter("[DataMiningKeywords:]", OleDbType.VarChar, attributeRow["DataMiningKeywords"])
                    };
                    productDatabaseAccess.ExecuteDBNonQuery(insertAttribute, parameters);

                    // The ID is read once from the template row and reused for the text lookup and
                    // for every text insert of this attribute.
                    int attributeId = Convert.ToInt32(attributeRow["AttributeID"]);
                    const string selectTexts = "SELECT * FROM LS_AttributeText WHERE AttributeID = [AttributeId:];";
                    var textParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("[AttributeId:]", OleDbType.Integer, attributeId)
                    };
                    // Texts come from the template by the template AttributeID, so they line up
                    // with the attribute row just inserted.
                    var textDataTable = templateDba.ExecuteDBQuery(selectTexts, textParameters);

                    foreach (DataRow attributeText in textDataTable.Rows)
                    {
                        const string insertAttributeText = "INSERT INTO LS_AttributeText (AttributeID, DisplayName, LanguageID) VALUES ([AttributeID:], [DisplayName:], [LanguageID:]);";
                        var insertTextParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        {
                            new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId),
                            new OleDatabaseCommandParameter("[DisplayName:]", OleDbType.VarChar, attributeText["DisplayName"]),
                            new OleDatabaseCommandParameter("[LanguageID:]", OleDbType.Integer, attributeText["LanguageID"])
                        };
                        productDatabaseAccess.ExecuteDBNonQuery(insertAttributeText, insertTextParameters);
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in UpdateLsAttributesTable()."));
            }
            finally
            {
                productDatabaseAccess.CloseDBConnection();
                templateDba.CloseDBConnection();
            }
        }

        /// <summary>
        /// For each tuple, looks up the AttributeID that the new LS_Attribute gives to the tuple's
        /// ReplicationID, then moves that article's value rows from the old ID to it. A
        /// ReplicationID that is missing from the new table leaves the rows unchanged. There is one
        /// tuple per value row, so when a tuple repeats, its update finds the rows already negated
        /// and changes nothing.
        /// </summary>
        private void MapLsAttributeValues(DBA productDba, List<Tuple<int, int, string>> lsAttributeValues)
        {
            try
            {
                productDba.OpenDBConnection();
                foreach (var lsAttributeValue in lsAttributeValues)
                {
                    var articleId = lsAttributeValue.Item1;
                    var attributeId = lsAttributeValue.Item2;
                    var replicationId = lsAttributeValue.Item3;

                    const string getAttributeIdByReplicationId = "SELECT AttributeID FROM LS_Attribute WHERE ReplicationID = [ReplicationID:];";
                    var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                    {
                        new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarChar, replicationId)
                    };
                    var attributeDataTable = productDba.ExecuteDBQuery(getAttributeIdByReplicationId, parameters);

                    if (attributeDataTable.Rows.Count <= 0) continue;
                    // If several attributes share the ReplicationID, the first row returned gives
                    // the new ID.
                    var newAttributeId = Convert.ToInt32(attributeDataTable.Rows[0][0]);

                    // Unchanged IDs need no update; the WHERE on both article and old ID touches
                    // only that article's rows for the attribute. The new ID is written negated, so
                    // that a row already moved is not matched again where another old ID equals it.
                    if (newAttributeId != attributeId)
                    {
                        const string updateAttributeId = "UPDATE LS_AttributeValues SET AttributeID = [NewAttributeId:] WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [OldAttributeID:];";
                        var updateAttributeIdParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        {
                            new OleDatabaseCommandParameter("[NewAttributeId:]", OleDbType.Integer, -newAttributeId),
                            new OleDatabaseCommandParameter("[ArticleNodeID:]", OleDbType.Integer, articleId),
                            new OleDatabaseCommandParameter("[OldAttributeID:]", OleDbType.Integer, attributeId)
                        };
                        productDba.ExecuteDBNonQuery(updateAttributeId, updateAttributeIdParameters);
                    }
                }
                // Flips every negated ID back in one statement once all the moves are done.
                // Example: old 5 maps to 7 and old 7 maps to 9. The rows with 5 become -7, the
                // update from 7 to 9 then matches only the original 7 rows and makes them -9, and
                // this line turns them into 7 and 9.
                productDba.ExecuteDBNonQuery("UPDATE LS_AttributeValues SET AttributeID = -AttributeID WHERE AttributeID < 0;");
            }
            catch (Exception ex)
            {
                // If an exception stops the loop, the flip above does not run, and the rows
                // already moved keep their negated IDs.
                _errors.Add(new ErrorItem(ex,"Exception occured in MapLsAttributeValues()."));
            }
            finally
            {
                productDba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Creates an index at ArticleNodeID column on LS_AttributeValues table.
        /// </summary>
        /// <param name="productDatabaseAccess">Database to process.</param>
        /// <returns>True, if operation succeeded else false.</returns>
        private bool SetIndexForLumsearchValues(DBA productDatabaseAccess)
        {
            var success = false;
            try
            {
                // Opens the connection again because MapLsAttributeValues closed it; FixIssue
                // closes it after this step.
                productDatabaseAccess.OpenDBConnection();
                // Creation is skipped when the index is already present, so running the fix again
                // does not try to create it twice.
                if (!CheckIfIndexExists(productDatabaseAccess, "ArticleNodeID", "LS_AttributeValues"))
                {
                    const string createIndexCommand = "CREATE INDEX ArticleNodeID ON LS_AttributeValues (ArticleNodeID);";
                    // success is true only when the command reports more than zero affected rows.
                    // An exception leaves it false and is discarded.
                    success = productDatabaseAccess.ExecuteDBNonQuery(createIndexCommand) > 0;
                }
                else
                    success = true;
            }
            catch (Exception)
            {
            }

            return success;
        }

        /// <summary>
        /// Indicates, if an index with given name is set on a table.
        /// </summary>
        /// <param name="productDatabaseAccess">Database to check.</param>
        /// <param name="indexName">Name of the index to check.</param>
        /// <param name="tableName">Name of the table to search at.</param>
        /// <returns>True, if index already exists else false.</returns>
        private bool CheckIfIndexExists(DBA productDatabaseAccess, string indexName, string tableName)
        {
            // The OLE DB Indexes restrictions are catalog, schema, index name, type and table
            // name, so only an index with this name on this table is counted.
            string[] restrictions = { null, null, indexName, null, tableName };
            return productDatabaseAccess.OleDbConnection.GetSchema("Indexes", restrictions).Rows.Count > 0;
        }
        #endregion
    }
}
