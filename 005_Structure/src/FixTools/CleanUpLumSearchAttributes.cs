/*
 * Migrates old search-attribute values in LS_AttributeValues into node links and Information
 * records, in three passes that share one open connection and run in a fixed order. The first pass
 * links articles that carry certain old attribute IDs to fixed node IDs, unless the article
 * already has a directionality-classification node of the matching subtype; it leaves the
 * attribute rows in place. The second and third passes find attributes by replication id. They
 * turn each value of 1 into an Information row linked to the article, and they delete the
 * attribute rows they read. The existence check and the deletion are shared helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.FixTools
{
    class CleanUpLumSearchAttributes : IIssueFixer
    {
        /// <summary>
        /// The fixer opens and closes the connection itself. Nothing in it catches exceptions, so a
        /// failure in any pass reaches the caller and the later passes do not run.
        /// </summary>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var productDatabaseAccess = new DBA(pathToDatabaseToUpdate);
            productDatabaseAccess.OpenDBConnection();

            MapOldLumSearchValues(productDatabaseAccess);
            MovePowerSupplyAttributesToInfoTable(productDatabaseAccess);
            MoveElectricCurrentAttributesToInfoTable(productDatabaseAccess);

            productDatabaseAccess.CloseDBConnection();
        }

        public bool UpdateRequired()
        {
            // Unlike the region fixer, this check passes the last-opened version first and the
            // fixed version second.
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
        }

        /// <summary>
        /// Works in two independent groups, shapes and adjustability. Each group is checked against
        /// its own classification subtype, so an article can be mapped in one group and skipped in
        /// the other.
        /// </summary>
        private void MapOldLumSearchValues(DBA dba)
        {
            // DISTINCT gives one row per article even when the article carries several of these
            // attributes, so each article is handled at most once in this group.
            var queryArticlesWithOldDc = "SELECT DISTINCT LS_AttributeValues.ArticleNodeId FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID IN (1099,1100,1101,1102,1103,1104,1105)";
            foreach (DataRow row in dba.ExecuteDBQuery(queryArticlesWithOldDc).Rows)
            {
                var articleId = Convert.ToInt32(row["ArticleNodeId"]);
                // This pass does not delete the attribute rows, so this check alone decides
                // whether an article gets mapped. Any article with a linked classification node of
                // this subtype is left unchanged.
                if(!IsDcSet(dba, articleId, NodeSubTypes.DirectionalityClassification))
                    MapShapesToDc(dba, articleId);
            }

            // A second query over the adjustability attribute IDs, checked against the
            // Adjustability subtype instead of the shape subtype.
            var queryArticlesWithOldAdjustability = "SELECT DISTINCT LS_AttributeValues.ArticleNodeId FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID IN (849,850,851,852,853,854)";
            foreach (DataRow row in dba.ExecuteDBQuery(queryArticlesWithOldAdjustability).Rows)
            {
                var articleId = Convert.ToInt32(row["ArticleNodeId"]);
                if (!IsDcSet(dba, articleId, NodeSubTypes.Adjustability))
                    MapAdjustabilityToDc(dba, articleId);
            }
        }

        /// <summary>
        /// For each of three replication ids, turns a value of 1 into one Information record of the
        /// type noted below, linked to the article. The attribute row is then deleted whatever its
        /// value was.
        /// </summary>
        private void MovePowerSupplyAttributesToInfoTable(DBA productDatabaseAccess)
        {
            // Each id in this list has a matching case in the switch below, so the content string
            // is never left empty.
            var valueAttributes = new List<string>
            {
                "93bb104944544ba9a3c6fa5005ed1ad0",
                "48a7143df8f341d59039b04b2ed10fc8",
                "63119281b7344ddca6cbd8506ba37442"
            };

            foreach (var valueAttribute in valueAttributes)
            {
                // Joining LS_Attribute to its values lets rows be selected by replication id. The
                // join also returns the numeric AttributeID that the deletion needs.
                var query =
                    "SELECT LS_Attribute.ReplicationId, LS_Attribute.AttributeID, LS_AttributeValues.ArticleNodeId, LS_AttributeValues.SingleValue FROM LS_Attribute INNER JOIN LS_AttributeValues ON LS_Attribute.AttributeID = LS_AttributeValues.AttributeID WHERE LS_Attribute.ReplicationId = [ReplicationId:]";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("[ReplicationId:]", OleDbType.VarChar, valueAttribute));

                var dataTable = productDatabaseAccess.ExecuteDBQuery(query, parameters);

                // The rows are read into the table before the loop starts, so deletions made
                // inside the loop do not change which rows are visited.
                foreach (DataRow row in dataTable.Rows)
                {
                    var articleId = Convert.ToInt32(row["ArticleNodeId"]);
                    var value = Convert.ToInt32(row["SingleValue"]);
                    var attributeId = Convert.ToInt32(row["AttributeID"]);

                    // Only a value of 1 creates an Information record, but every row reaches the
                    // deletion below. Example: a SingleValue of 0 for the second id deletes the
                    // row and writes nothing.
                    if (value == 1)
                    {
                        var paInfoContent = string.Empty;
                        switch (valueAttribute)
                        {
                            case "93bb104944544ba9a3c6fa5005ed1ad0":
                                paInfoContent = "Central";
                                break;
                            case "48a7143df8f341d59039b04b2ed10fc8":
                                paInfoContent = "Single;1h";
                                break;
                            case "63119281b7344ddca6cbd8506ba37442":
                                paInfoContent = "Single;3h";
                                break;
                        }

                        var infoTypeId = 59; //Power Supply
                        // A new ID is requested for every record, after any insert made for the
                        // previous row.
                        var infoId = productDatabaseAccess.GetNextFreeID("Information");
                        // The INSERT names no columns, so these six values must follow the column
                        // order of the Information table.
                        var infoInsQuery = "INSERT INTO Information VALUES ([ID:], 1, 0, [InformationTypeId:], [Content:], 0)";
                        var infoInsParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        infoInsParameters.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, infoId));
                        infoInsParameters.Add(new OleDatabaseCommandParameter("[InformationTypeId:]", OleDbType.Integer, infoTypeId));
                        infoInsParameters.Add(new OleDatabaseCommandParameter("[Content:]", OleDbType.VarChar, paInfoContent));
                        productDatabaseAccess.ExecuteDBNonQuery(infoInsQuery, infoInsParameters);

                        // The article is the parent and the new Information row is the child,
                        // which attaches the record to that article.
                        var linkInsQuery = "INSERT INTO InformationLink VALUES ([ParentID:], [ChildID:], 0)";
                        var linkInsParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        linkInsParameters.Add(new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleId));
                        linkInsParameters.Add(new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, infoId));
                        productDatabaseAccess.ExecuteDBNonQuery(linkInsQuery, linkInsParameters);
                    }

                    // The delete matches the article and the attribute, so it removes every row of
                    // that attribute for the article, not just this one.
                    DeleteLumSearchAttributes(productDatabaseAccess, articleId, attributeId);
                }
            }
        }

        /// <summary>
        /// Handles the two flag attributes first, one fully before the other, and then the dimmable
        /// attribute for every article that carries it. All of these records use information type
        /// 60.
        /// </summary>
        private void MoveElectricCurrentAttributesToInfoTable(DBA productDatabaseAccess)
        {
            var valueAttributes = new List<string>
            {
                "f50a97bfcb194781a21b682e292d6ee0",
                "7078e301e24645488e8e28d04956b950"
            };

            foreach (var valueAttribute in valueAttributes)
            {
                var query =
                    "SELECT LS_Attribute.ReplicationId, LS_Attribute.AttributeID, LS_AttributeValues.ArticleNodeId, LS_AttributeValues.SingleValue FROM LS_Attribute INNER JOIN LS_AttributeValues ON LS_Attribute.AttributeID = LS_AttributeValues.AttributeID WHERE LS_Attribute.ReplicationId = [ReplicationId:]";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameters.Add(new OleDatabaseCommandParameter("[ReplicationId:]", OleDbType.VarChar, valueAttribute));

                var dataTable = productDatabaseAccess.ExecuteDBQuery(query, parameters);

                foreach (DataRow row in dataTable.Rows)
                {
                    var articleId = Convert.ToInt32(row["ArticleNodeId"]);
                    var value = Convert.ToInt32(row["SingleValue"]);
                    var attributeId = Convert.ToInt32(row["AttributeID"]);

                    // A set flag gets a detailed record built from the values of a third attribute
                    // on the same article. A flag with any other value is only deleted, below.
                    if (value == 1)
                    {
                        var acDcValueAttributeId = "6eb6c2b34e7142909cf6a487cea8f87d";

                        // Finds the third attribute by replication id and limits it to this
                        // article, so only that article's values go into the content string.
                        var valuesquery =
                            "SELECT LS_Attribute.ReplicationId, LS_Attribute.AttributeID, LS_AttributeValues.ArticleNodeId, LS_AttributeValues.SingleValue FROM LS_Attribute INNER JOIN LS_AttributeValues ON LS_Attribute.AttributeID = LS_AttributeValues.AttributeID WHERE LS_Attribute.ReplicationId = [ReplicationId:] AND LS_AttributeValues.ArticleNodeId = [ArticleNodeId:]";
                        var valuesparameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        valuesparameters.Add(new OleDatabaseCommandParameter("[ReplicationId:]", OleDbType.VarChar, acDcValueAttributeId));
                        valuesparameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleId));

                        var valuesDataTable = productDatabaseAccess.ExecuteDBQuery(valuesquery, valuesparameters);

                        var paInfoContent = string.Empty;
                        switch (valueAttribute)
                        {
                            case "f50a97bfcb194781a21b682e292d6ee0":
                                paInfoContent = "AC";
                                break;
                            case "7078e301e24645488e8e28d04956b950":
                                paInfoContent = "DC";
                                break;
                        }

                        var acDcInfoContent = string.Empty;

                        // Each value is appended after the flag's prefix and followed by a
                        // semicolon. Example: prefix "AC" with values 230 and 110 gives
                        // "AC230;AC110;", which the trim below turns into "AC230;AC110".
                        foreach (DataRow infoRow in valuesDataTable.Rows)
                        {
                            acDcInfoContent += paInfoContent + infoRow["SingleValue"] + ";";
                        }

                        acDcInfoContent = acDcInfoContent.TrimEnd(';');
                        // With no value rows the string stays empty, and the bare prefix is stored
                        // instead, for example just "DC".
                        if (string.IsNullOrWhiteSpace(acDcInfoContent))
                            acDcInfoContent = paInfoContent;

                        var infoTypeId = 60; //Electric current
                        var infoId = productDatabaseAccess.GetNextFreeID("Information");
                        var infoInsQuery = "INSERT INTO Information VALUES ([ID:], 1, 0, [InformationTypeId:], [Content:], 0)";
                        var infoInsParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        infoInsParameters.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, infoId));
                        infoInsParameters.Add(new OleDatabaseCommandParameter("[InformationTypeId:]", OleDbType.Integer, infoTypeId));
                        infoInsParameters.Add(new OleDatabaseCommandParameter("[Content:]", OleDbType.VarChar, acDcInfoContent));
                        productDatabaseAccess.ExecuteDBNonQuery(infoInsQuery, infoInsParameters);

                        var linkInsQuery = "INSERT INTO InformationLink VALUES ([ParentID:], [ChildID:], 0)";
                        var linkInsParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        linkInsParameters.Add(new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleId));
                        linkInsParameters.Add(new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, infoId));
                        productDatabaseAccess.ExecuteDBNonQuery(linkInsQuery, linkInsParameters);

                        // After the first set flag is handled, the value rows are deleted. An
                        // article with both flags set therefore gets a detailed record from the
                        // first pass and only the bare prefix from the second.
                        if (valuesDataTable.Rows.Count > 0)
                        {
                            var acDcAttId = Convert.ToInt32(valuesDataTable.Rows[0]["AttributeID"]);
                            DeleteLumSearchAttributes(productDatabaseAccess, articleId, acDcAttId);
                        }
                    }

                    // The flag row is removed whether or not its value was 1.
                    DeleteLumSearchAttributes(productDatabaseAccess, articleId, attributeId);
                }
            }

            //move dimmable information
            var dimmableAttributeId = 1286; //Dimming_Dimmable

            // Runs after both flag passes, once per article that has any row of attribute 1286,
            // whatever the value of that row.
            var dimmableQuery =
                "SELECT DISTINCT LS_AttributeValues.ArticleNodeId FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID = [ValuesAttributeId:]";
            var dimmableParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            dimmableParameters.Add(new OleDatabaseCommandParameter("[ValuesAttributeId:]", OleDbType.VarChar, dimmableAttributeId));

            foreach (DataRow row in productDatabaseAccess.ExecuteDBQuery(dimmableQuery, dimmableParameters).Rows)
            {
                var articleId = Convert.ToInt32(row["ArticleNodeId"]);

                var valuesquery =
                    "SELECT LS_AttributeValues.SingleValue, LS_AttributeValues.AttributeID FROM LS_AttributeValues WHERE LS_AttributeValues.AttributeID = [ValuesAttributeId:] AND LS_AttributeValues.ArticleNodeId = [ArticleNodeId:]";
                var valuesparameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                valuesparameters.Add(new OleDatabaseCommandParameter("[ValuesAttributeId:]", OleDbType.VarChar, dimmableAttributeId));
                valuesparameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.VarChar, articleId));

                var valuesDataTable = productDatabaseAccess.ExecuteDBQuery(valuesquery, valuesparameters);

                // The "--" prefix is applied to each value. Example: values 1 and 2 give
                // "--1;--2", and no values give just "--".
                var dimmablePrefix = "--";
                var paInfoContent = string.Empty;
                foreach (DataRow infoRow in valuesDataTable.Rows)
                {
                    paInfoContent += dimmablePrefix + infoRow["SingleValue"] + ";";
                }

                paInfoContent = paInfoContent.TrimEnd(';');
                if (string.IsNullOrWhiteSpace(paInfoContent))
                    paInfoContent = dimmablePrefix;

                // This record shares information type 60 with the AC/DC records above instead of
                // using a type of its own.
                var infoTypeId = 60; //Electric current
                var infoId = productDatabaseAccess.GetNextFreeID("Information");
                var infoInsQuery = "INSERT INTO Information VALUES ([ID:], 1, 0, [InformationTypeId:], [Content:], 0)";
                var infoInsParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                infoInsParameters.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, infoId));
                infoInsParameters.Add(new OleDatabaseCommandParameter("[InformationTypeId:]", OleDbType.Integer, infoTypeId));
                infoInsParameters.Add(new OleDatabaseCommandParameter("[Content:]", OleDbType.VarChar, paInfoContent));
                productDatabaseAccess.ExecuteDBNonQuery(infoInsQuery, infoInsParameters);

                var linkInsQuery = "INSERT INTO InformationLink VALUES ([ParentID:], [ChildID:], 0)";
                var linkInsParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                linkInsParameters.Add(new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleId));
                linkInsParameters.Add(new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, infoId));
                productDatabaseAccess.ExecuteDBNonQuery(linkInsQuery, linkInsParameters);

                // The delete takes the attribute ID from the first row and removes all of the
                // article's rows for it in one statement.
                if (valuesDataTable.Rows.Count > 0)
                {
                    var attId = Convert.ToInt32(valuesDataTable.Rows[0]["AttributeID"]);
                    DeleteLumSearchAttributes(productDatabaseAccess, articleId, attId);
                }
            }
        }

        /// <summary>
        /// Returns true when the article is the parent of at least one NodeLink whose child is a
        /// node with the directionality-classification type and the given subtype.
        /// </summary>
        private bool IsDcSet(DBA dba, int articleNodeId, NodeSubTypes nodeSubTypeOfDc)
        {
            var queryForAttributes =
                "SELECT * FROM NodeLink WHERE ChildID IN (SELECT ID FROM Node WHERE NodeTypeID = [NodeType:] AND NodeSubTypeID = [NodeSubType:]) AND ParentID = [ArticleNodeId:]";
            var parametersForAttributes = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parametersForAttributes.Add(new OleDatabaseCommandParameter("[NodeType:]", OleDbType.Integer, (Int32)NodeTypes.DirectionalityClassification));
            parametersForAttributes.Add(new OleDatabaseCommandParameter("[NodeSubType:]", OleDbType.Integer, nodeSubTypeOfDc));
            parametersForAttributes.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));

            var dtWithAttributes = dba.ExecuteDBQuery(queryForAttributes, parametersForAttributes);
            if (dtWithAttributes.Rows.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// The caller passes only articles that have at least one row in this ID set, so Rows[0]
        /// always exists.
        /// </summary>
        private void MapShapesToDc(DBA dba, int articleNodeId)
        {
            var queryForAttributes =
                "SELECT * FROM LS_AttributeValues WHERE LS_AttributeValues.ArticleNodeId = [ArticleNodeId:] AND LS_AttributeValues.AttributeID IN (1099,1100,1101,1102,1103,1104,1105)";
            var parametersForAttributes = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parametersForAttributes.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            var dtWithAttributes = dba.ExecuteDBQuery(queryForAttributes, parametersForAttributes);

            var shapeNodeId = 0;
            var index = 0;
            
            // The first row is skipped only when it is data-mined and a second row exists.
            // Example: rows (1100, data-mined) and (1102, not data-mined) select 1102, so node 54
            // is linked. A single data-mined row is still used.
            if(dtWithAttributes.Rows.Count > 1 && Convert.ToInt16(dtWithAttributes.Rows[0]["IsDataMined"]) == 1)
                index = 1;

            // Only the chosen row decides the link. Attribute IDs 1099 and 1105, and any unlisted
            // ID, leave shapeNodeId at 0, and no link is made.
            switch (Convert.ToInt32(dtWithAttributes.Rows[index]["AttributeID"]))
            {
                case 1100:
                    shapeNodeId = 52;
                    break;
                case 1101:
                    shapeNodeId = 50;
                    break;
                case 1102:
                    shapeNodeId = 54;
                    break;
                case 1103:
                    shapeNodeId = 53;
                    break;
                case 1104:
                    shapeNodeId = 51;
                    break;
                case 1099:
                case 1105:
                    break;
            }

            if (shapeNodeId != 0)
            {
                // Any exception from CreateLink is swallowed. The article simply stays unlinked
                // and the pass carries on with the next one.
                try
                {
                    dba.CreateLink(articleNodeId, TableNames.Article, shapeNodeId, TableNames.Article, 0);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Unlike the shape mapping, every matching row creates its own link. Example: rows for 849
        /// and 853 link the article to nodes 32 and 28. Each failed link is swallowed separately.
        /// </summary>
        private void MapAdjustabilityToDc(DBA dba, int articleNodeId)
        {
            var queryForAttributes =
                "SELECT * FROM LS_AttributeValues WHERE LS_AttributeValues.ArticleNodeId = [ArticleNodeId:] AND LS_AttributeValues.AttributeID IN (849,850,851,852,853,854)";
            var parametersForAttributes = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parametersForAttributes.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            var dtWithAttributes = dba.ExecuteDBQuery(queryForAttributes, parametersForAttributes);

            for (var i = 0; i < dtWithAttributes.Rows.Count; i++)
            {
                var adjustmentNodeId = 0;
                switch (Convert.ToInt32(dtWithAttributes.Rows[i]["AttributeID"]))
                {
                    case 849:
                        adjustmentNodeId = 32;
                        break;
                    case 850:
                        adjustmentNodeId = 27;
                        break;
                    case 851:
                        adjustmentNodeId = 31;
                        break;
                    case 852:
                        adjustmentNodeId = 33;
                        break;
                    case 853:
                        adjustmentNodeId = 28;
                        break;
                    case 854:
                        adjustmentNodeId = 29;
                        break;
                }

                if (adjustmentNodeId != 0)
                {
                    try
                    {
                        dba.CreateLink(articleNodeId, TableNames.Article, adjustmentNodeId, TableNames.Article, 0);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both Information passes. It deletes every LS_AttributeValues row for this
        /// article and attribute ID, so duplicate value rows are removed together.
        /// </summary>
        private void DeleteLumSearchAttributes(DBA productDatabaseAccess, int articleNodeId, int attributeId)
        {
            var query =
                "DELETE FROM LS_AttributeValues WHERE ArticleNodeID=[ArticleNodeId:] AND AttributeID=[AttributeId:]";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("[ArticleNodeId:]", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("[AttributeId:]", OleDbType.Integer, attributeId));
            productDatabaseAccess.ExecuteDBNonQuery(query, parameters);
        }
    }
}
