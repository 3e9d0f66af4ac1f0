/*
 * Reads and writes dynamic attributes, their categories, rule maskings and language-dependent
 * texts through the database interface held by DataRepository. Reads turn DA_Attributes rows into
 * DynamicAttribute objects and then fill each one's maskings and texts with further per-attribute
 * queries. Saving goes through SaveAttribute, which picks UpdateAttribute or InsertAttribute by ID
 * and then rewrites the maskings. Node, link and text work is handed to a StructureRepository
 * resolved from Locator. Multi-step writes sit between BeginTransaction and EndTransaction with
 * RollBackTransaction on failure, and every call made inside such a block passes true as its last
 * argument, while calls outside pass false.
 */
namespace Structure.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;

    using Dial.Data.OleDatabases;

    using StructureEnums;

    /// <summary>
    /// Repository for the DA_ tables: DA_Attributes, DA_Category, DA_Section, DA_Type and
    /// DA_RuleMasking, plus the language-dependent info links that hang off attribute nodes.
    /// </summary>
    internal class AttributeRepository : DataRepository, IAttributeRepository
    {
        /// <summary>
        /// The database interface is handed to the base class, and every query here runs through
        /// its _dbi field.
        /// </summary>
        public AttributeRepository(DBI.DBI dbi)
            : base(dbi)
        {
        }

        public IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(DynamicAttributeSection section)
        {
            // Casts the section enum to its integer value and delegates to the int overload.
            return this.GetAllAttributesBySectionId((int)section);
        }

        /// <summary>
        /// Runs one query for the attributes and then two more for each attribute (maskings and
        /// texts), so a section with 10 attributes costs 21 queries.
        /// </summary>
        public IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(int section)
        {
            // The [Section:] placeholder in the SQL corresponds to the parameter named "Section"
            // in this collection; the same name pairing is used throughout the file.
            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("Section", OleDbType.Integer, section)
                                        };

            // The join with DA_Category is only for ordering: rows are grouped by category SortNo,
            // then category ID when SortNo values tie, then by the attribute's own SortIndex.
            const string SqlCommand = "SELECT a.* FROM DA_Attributes as a INNER JOIN DA_Category AS c ON c.ID = a.CategoryId WHERE a.SectionId = [Section:] ORDER BY c.SortNo, c.ID, a.SortIndex;";

            // ToArray forces the projection at once, so GetAllMaskedAttributes runs for every row
            // here, and the loop below adds texts to these same object instances before they are
            // returned.
            var result = _dbi.ExecuteDBQuery(SqlCommand, commandParameters, false).Rows.Cast<DataRow>().Select(row => new DynamicAttribute
                                                                                                            {
                                                                                                                ID = Convert.ToInt32(row["ID"]),
                                                                                                                Name = Convert.ToString(row["Name"]),
                                                                                                                AttributeType = (DynamicAttributeType)Convert.ToInt32(row["TypeId"]),
                                                                                                                CategoryId = Convert.ToInt32(row["CategoryId"]),
                                                                                                                Section = (DynamicAttributeSection)Convert.ToInt32(row["SectionId"]),
                                                                                                                SortIndex = Convert.ToInt32(row["SortIndex"]),
                                                                                                                TypeName = Convert.ToString(row["TypeNumber"]),
                                                                                                                ProductPart = Convert.ToString(row["ProductPart"]),
                                                                                                                SearchCategory = Convert.ToString(row["SearchCategory"]),
                                                                                                                Maskings = this.GetAllMaskedAttributes(Convert.ToInt32(row["ID"])).ToList()
                                                                                                            }).ToArray();

            // Each attribute gets its language-dependent texts from a separate query keyed by its
            // ID.
            foreach (var dynamicAttribute in result)
            {
                // A fresh parameter collection is built for each attribute, because the bound
                // value is that attribute's ID.
                var langdepCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                   {
                                       new OleDatabaseCommandParameter("AttributeID", OleDbType.Integer, dynamicAttribute.ID)
                                   };

                // Joins the attribute through LanguageDependentInfoLink (ParentID is the attribute
                // ID, ChildID the text row) and drops rows whose LanguageID is 0, whereas the
                // counting and removal queries further down keep only those rows.
                const string SqlCommand2 = "SELECT  distinct LanguageDependentInfo.LanguageID, * FROM DA_Attributes INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON DA_Attributes.ID = LanguageDependentInfoLink.ParentID WHERE (LanguageDependentInfoLink.ParentID) = [AttributeID]  AND LanguageDependentInfo.LanguageID NOT LIKE \"0\"";
                // Both joined tables have ID and TypeName columns, so those two are read by their
                // table-qualified column names, while the other fields are read by plain names.
                var langDepResult = _dbi.ExecuteDBQuery(SqlCommand2, langdepCommandParameters, false).Rows.Cast<DataRow>().Select(row => new LanguageDependentInformation
                                            {
                                                ID = Convert.ToInt32(row["LanguageDependentInfo.ID"]),
                                                LangID = Convert.ToInt32(row["LanguageID"]),
                                                DialDefined = Convert.ToInt32(row["DialDefined"]),
                                                Content = Convert.ToString(row["Content"]),
                                                TypeName = Convert.ToString(row["LanguageDependentInfo.TypeName"]),
                                                InformationTypeID = Convert.ToInt32(row["LanguageDependentInfoTypeID"])
                                            }).ToArray();

                // Attributes without linked texts keep whatever LangDepInfos list they were
                // created with.
                if (langDepResult.Any())
                {
                    dynamicAttribute.LangDepInfos.AddRange(langDepResult);
                }
            }

            // The returned array already holds maskings and texts for every attribute.
            return result;
        }

        /// <summary>
        /// Returns a raw DataTable of display names instead of objects: attribute name with type,
        /// category and section names resolved through joins. The category is matched by name, not
        /// ID.
        /// </summary>
        public DataTable GetAllAttributesBySectionAndCategory(int section, string category)
        {
            // Rows are ordered by category SortNo and then SortIndex only, with no category-ID
            // tiebreaker as in GetAllAttributesBySectionId.
            const string SqlCommand = "SELECT a.Name, t.Name AS Type, c.Name AS Category, s.Name AS [Section], a.TypeNumber FROM ((DA_Attributes AS a " +
                                      " INNER JOIN DA_Section AS s ON a.SectionId = s.ID) " +
                                      " INNER JOIN DA_Category AS c ON a.CategoryId = c.ID) " +
                                      "  INNER JOIN DA_Type AS t ON a.TypeId = t.ID " +
                                      " WHERE s.ID = [Section:] AND c.Name = [Category:]" +
                                      "ORDER BY c.SortNo, a.SortIndex;";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("Section", OleDbType.Integer, section),
                                            new OleDatabaseCommandParameter("Category", OleDbType.VarWChar, category)
                                        };

            // A section and category with no attributes yield an empty table.
            return _dbi.ExecuteDBQuery(SqlCommand, commandParameters, false);
        }

        /// <summary>
        /// Enum convenience overload that forwards the section's integer value.
        /// </summary>
        public DataTable GetAllAttributesBySectionAndCategory(DynamicAttributeSection section, string category)
        {
            return this.GetAllAttributesBySectionAndCategory((int)section, category);
        }

        /// <summary>
        /// Returns the first row with the given ID and builds its maskings with a second query;
        /// when no row matches, it throws instead of returning null.
        /// </summary>
        public DynamicAttribute GetAttributeById(int id)
        {
            const string SqlText = "SELECT * FROM DA_Attributes WHERE ID = [ID:];";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, id)
                                        };

            // The loop exits at the first row through the return inside it, so it acts as "take
            // first if any".
            foreach (DataRow row in _dbi.ExecuteDBQuery(SqlText, commandParameters, false).Rows)
            {
                // Field mapping is the same as in GetAllAttributesBySectionId, except that
                // language-dependent texts are not loaded here.
                return new DynamicAttribute
                           {
                               ID = Convert.ToInt32(row["ID"]),
                               Name = Convert.ToString(row["Name"]),
                               AttributeType = (DynamicAttributeType)Convert.ToInt32(row["TypeId"]),
                               CategoryId = Convert.ToInt32(row["CategoryId"]),
                               Section = (DynamicAttributeSection)Convert.ToInt32(row["SectionId"]),
                               SortIndex = Convert.ToInt32(row["SortIndex"]),
                               TypeName = Convert.ToString(row["TypeNumber"]),
                               ProductPart = Convert.ToString(row["ProductPart"]),
                               SearchCategory = Convert.ToString(row["SearchCategory"]),
                               Maskings = this.GetAllMaskedAttributes(Convert.ToInt32(row["ID"])).ToList()
                           };
            }

            // Reached only when the query returned no rows.
            throw new IndexOutOfRangeException("There is no attribute with the id " + id);
        }

        /// <summary>
        /// Lists the rule maskings stored for one attribute in DA_RuleMasking.
        /// </summary>
        public IEnumerable<DynamicAttributeMasking> GetAllMaskedAttributes(int attributeId)
        {
            const string SqlCommand = "SELECT * FROM DA_RuleMasking WHERE AttributeId = [ID:];";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, attributeId)
                                        };

            // The query runs when this method is called, but the Select is deferred, so each
            // enumeration rebuilds the masking objects from the same DataTable; callers here
            // materialise it with ToList.
            return _dbi.ExecuteDBQuery(SqlCommand, commandParameters, false)
                    .Rows.Cast<DataRow>()
                    .Select(
                        row =>
                        new DynamicAttributeMasking
                            {
                                AttributeId = Convert.ToInt32(row["AttributeId"]),
                                RuleName = Convert.ToString(row["RuleName"]),
                                MaskedName = Convert.ToString(row["MaskedName"]),
                                IsHidden = Convert.ToBoolean(row["IsHidden"])
                            });
        }

        /// <summary>
        /// Counts how many texts are filled in for this attribute across the nodes of its section.
        /// </summary>
        public int GetNumberOfAssignedAttributes(int attributeId)
        {
            // The path is attribute to section, section to node type and subtype via
            // DA_SectionNodes, matching nodes to links whose TypeName equals the attribute's
            // TypeNumber, and link to text; only texts with LanguageID 0 and non-empty Content are
            // counted.
            const string SqlCommand =
                @"
            SELECT Count(DA_Attributes.ID) AS CountOfUses
            FROM LanguageDependentInfo 
            INNER JOIN ((((DA_Section 
            INNER JOIN DA_Attributes ON DA_Section.ID = DA_Attributes.SectionId) 
            INNER JOIN DA_SectionNodes ON DA_Section.ID = DA_SectionNodes.SectionId) 
            INNER JOIN Node ON (DA_SectionNodes.NodeTypeId = Node.NodeTypeID) AND (DA_SectionNodes.NodeSubTypeId = Node.NodeSubTypeID)) 
            INNER JOIN LanguageDependentInfoLink ON (Node.ID = LanguageDependentInfoLink.ParentID) AND (DA_Attributes.TypeNumber = LanguageDependentInfoLink.TypeName)) 
            ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
            WHERE (((LanguageDependentInfo.LanguageID)=0) AND ((LanguageDependentInfo.Content)<>'') AND ((DA_Attributes.ID)=[id:]));";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("id", OleDbType.Integer, attributeId)
                                        };

            // An aggregate Count without GROUP BY always returns exactly one row, so Rows[0][0] is
            // present even when nothing matches (value 0).
            return Convert.ToInt32(_dbi.ExecuteDBQuery(SqlCommand, commandParameters, false).Rows[0][0]);
        }

        public int GetNumberOfAssignedCategories(int categoryId)
        {
            // Loads every DA_Attributes row in the category into a dictionary and returns its
            // size. For categoryId 4 the query becomes "SELECT * FROM DA_Attributes WHERE
            // CategoryId = 4;".
            return this.GetAllValuesWithinEnumTable("DA_Attributes", "WHERE CategoryId = " + categoryId).Count;
        }

        /// <summary>
        /// Builds category objects, defaulting null columns: a null SortNo or SectionId becomes 0
        /// and a null Flag becomes false.
        /// </summary>
        public IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(int sectionId)
        {
            // The section ID is concatenated into the SQL as an integer, so no parameter
            // collection is passed.
            var sqlCommand = @"SELECT * FROM DA_Category WHERE SectionId = " + sectionId;

            // Each Select wraps the previous anonymous value, so the original row ends up three
            // levels deep (_._._.row) and sortNo two levels down. For a row with SortNo null, Flag
            // null and SectionId 2, the result has SortNo 0, Flag false and Section 2.
            var result = _dbi.ExecuteDBQuery(sqlCommand, null, false).Rows.Cast<DataRow>().Select(row => new
            {
                row,
                sortNo = row["SortNo"] is DBNull ? 0 : Convert.ToInt32(row["SortNo"])
            }).Select(_ => new
            {
                _,
                flag = (!(_.row["Flag"] is DBNull) && Convert.ToBoolean(_.row["Flag"]))
            }).Select(_ => new
            {
                _,
                section = _.@_.row["SectionId"] is DBNull ? 0 : Convert.ToInt32(_.@_.row["SectionId"]),
            }).Select(_ => new DynamicAttributeCategory
            {
                Id = Convert.ToInt32(_._._.row["ID"]),
                Name = Convert.ToString(_._._.row["Name"]),
                Section = (DynamicAttributeSection)_.section,
                SortNo = _._._.sortNo,
                Flag = _._.flag
            });

            // The Select chain is deferred; the DataTable is already loaded, and the objects are
            // rebuilt on each enumeration.
            return result;
        }

        /// <summary>
        /// Enum convenience overload that forwards the section's integer value.
        /// </summary>
        public IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(DynamicAttributeSection section)
        {
            return this.GetAllCategoriesBySection((int)section);
        }

        /// <summary>
        /// Maps every DA_Section ID to its Name.
        /// </summary>
        public Dictionary<int, string> GetAllSections()
        {
            return this.GetAllValuesWithinEnumTable("DA_Section");
        }

        /// <summary>
        /// Maps every DA_Type ID to its Name.
        /// </summary>
        public Dictionary<int, string> GetAllTypes()
        {
            return this.GetAllValuesWithinEnumTable("DA_Type");
        }

        /// <summary>
        /// Deletes the attribute's node, its language-dependent links and its DA_Attributes row, in
        /// that order, without a transaction.
        /// </summary>
        public void RemoveAttributeById(int id)
        {
            // Resolved on each call from the service locator, not held in a field.
            var structRepo = Locator.Resolve<StructureRepository>();

            // remove node
            structRepo.DeleteNode(id, false);

            // Runs after the node delete and before the row delete, with false as its last
            // argument like the other steps here.
            structRepo.DeleteAllLangDepInfoLinks(id, false);

            // If no DA_Attributes row has this ID, RemoveDataSetById throws InvalidDataException
            // after the two deletes above have already run.
            RemoveDataSetById("DA_Attributes", id);
        }

        /// <summary>
        /// Throws InvalidDataException when no category row has this ID.
        /// </summary>
        public void RemoveCategoryById(int categoryId)
        {
            this.RemoveDataSetById("DA_Category", categoryId);
        }

        /// <summary>
        /// Deletes all masking rows of one attribute; SaveAttribute calls it before writing the
        /// current maskings.
        /// </summary>
        public void ClearMaskingByAttributeId(int attributeId)
        {
            // The integer ID is formatted straight into the statement, so no parameters are
            // passed.
            const string SqlCommand = "DELETE FROM DA_RuleMasking WHERE AttributeId = {0};";

            _dbi.ExecuteDBNonQuery(
                string.Format(SqlCommand, attributeId),
                null,
                false);
        }

        /// <summary>
        /// Deletes the language-dependent links that GetNumberOfAssignedAttributes would count, but
        /// without the non-empty-Content filter, and returns how many were deleted.
        /// </summary>
        public int RemoveUsedAttributeValues(int attributeId)
        {
            var structRepo = Locator.Resolve<StructureRepository>();

            // Same join as GetNumberOfAssignedAttributes, selecting the link's ParentID and
            // ChildID so each link can be deleted by its two ends.
            const string SqlCommandRemove =
                @"
            SELECT LanguageDependentInfoLink.ParentID, LanguageDependentInfoLink.ChildID
            FROM LanguageDependentInfo 
            INNER JOIN ((((DA_Section 
            INNER JOIN DA_Attributes ON DA_Section.ID = DA_Attributes.SectionId) 
            INNER JOIN DA_SectionNodes ON DA_Section.ID = DA_SectionNodes.SectionId) 
            INNER JOIN Node ON (DA_SectionNodes.NodeTypeId = Node.NodeTypeID) AND (DA_SectionNodes.NodeSubTypeId = Node.NodeSubTypeID)) 
            INNER JOIN LanguageDependentInfoLink ON (Node.ID = LanguageDependentInfoLink.ParentID) AND (DA_Attributes.TypeNumber = LanguageDependentInfoLink.TypeName)) 
            ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
            WHERE (((LanguageDependentInfo.LanguageID)=0) AND ((DA_Attributes.ID)=[id:]));";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("id", OleDbType.Integer, attributeId)
                                        };

            // The links are read before the transaction starts, so the loop works on this
            // snapshot.
            var dataRowRead = _dbi.ExecuteDBQuery(SqlCommandRemove, commandParameters, false);

            // All link deletes share one transaction: either every link found is removed or, on an
            // exception, none are.
            _dbi.BeginTransaction();
            var result = 0;
            try
            {
                // No rows means no deletes; the transaction is still opened and ended, and 0 is
                // returned.
                foreach (DataRow dataRow in dataRowRead.Rows)
                {
                    var id = Convert.ToInt32(dataRow["ChildID"]);
                    var parent = Convert.ToInt32(dataRow["ParentID"]);
                    // True marks this delete as part of the open transaction, like the other
                    // in-transaction calls in this file.
                    structRepo.DeleteLink(parent, id, TableNames.LanguageDependentInfoLink, true);
                    result++;
                }

                // The count is returned only after a successful commit; on failure the exception
                // propagates and no count is returned.
                _dbi.EndTransaction();
            }
            catch
            {
                // Rolls back the deletes already made, then rethrows the original exception.
                _dbi.RollBackTransaction();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Saves the attribute row and its texts, then replaces all its maskings; returns Updated
        /// or Inserted depending on the branch taken.
        /// </summary>
        public DbCommandTypeResult SaveAttribute(DynamicAttribute attribute)
        {
            // Whitespace-only names are rejected just like null or empty ones.
            if (string.IsNullOrWhiteSpace(attribute.Name))
            {
                throw new ArgumentNullException("attribute.Name");
            }

            // An ID of 0 or below means a new attribute. InsertAttribute assigns attribute.ID, so
            // the masking calls below already see the new ID.
            var result = attribute.ID > 0 ?
                this.UpdateAttribute(attribute) :
                this.InsertAttribute(attribute);

            // first remove all masking dates
            this.ClearMaskingByAttributeId(attribute.ID);

            // write new masking values
            foreach (var masking in attribute.Maskings)
            {
                // Maskings are written one at a time after the clear, outside the attribute
                // transaction; SaveMasking skips entries that carry no masked name and are not
                // hidden.
                this.SaveMasking(attribute.ID, masking.RuleName, masking.MaskedName, masking.IsHidden);
            }

            return result;
        }

        /// <summary>
        /// Inserts one masking row. Entries with a whitespace-only masked name are still kept when
        /// isHidden is true, and the untrimmed name is stored.
        /// </summary>
        public void SaveMasking(int attributeId, string ruleName, string maskedName, bool isHidden)
        {
            // If there is a masking without a name, we dont need to save it... except when we want to hide a property
            if (string.IsNullOrEmpty(maskedName.Trim()) && !isHidden)
            {
                return;
            }

            // Always inserts; replacing old maskings relies on ClearMaskingByAttributeId having
            // run first, as SaveAttribute does.
            const string SqlCommand = "INSERT INTO DA_RuleMasking (" +
                                      "    MaskedName, RuleName, AttributeId, IsHidden " +
                                      ") VALUES (" +
                                      "    [Masked:], [Name:], [ID:], [Hidden:] " +
                                      "); ";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("Masked", OleDbType.VarWChar, maskedName),
                                            new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, ruleName),
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, attributeId),
                                            new OleDatabaseCommandParameter("Hidden", OleDbType.Boolean, isHidden)
                                        };

            _dbi.ExecuteDBNonQuery(SqlCommand, commandParameters, false);
        }

        /// <summary>
        /// Overload that always saves SortNo 0 and Flag false, so updating an existing category
        /// through it overwrites those two columns.
        /// </summary>
        public void SaveCategory(int id, string name, DynamicAttributeSection section)
        {
            this.SaveCategory(
                new DynamicAttributeCategory
                {
                    Id = id,
                    Name = name,
                    Section = section,
                    SortNo = 0,
                    Flag = false
                });
        }

        /// <summary>
        /// Same as the enum overload, taking the section as an integer.
        /// </summary>
        public void SaveCategory(int id, string name, int section)
        {
            this.SaveCategory(
                new DynamicAttributeCategory
                {
                    Id = id,
                    Name = name,
                    Section = (DynamicAttributeSection)section,
                    SortNo = 0,
                    Flag = false
                });
        }

        /// <summary>
        /// Inserts a new category when its Id is 0 or below, with the ID taken from GetNextFreeId,
        /// and otherwise updates the existing row; all five columns are written either way.
        /// </summary>
        public void SaveCategory(DynamicAttributeCategory category)
        {
            var name = category.Name;
            var section = (int)category.Section;
            var id = category.Id;
            var sortNo = category.SortNo;
            var flag = category.Flag;

            var structRepo = Locator.Resolve<StructureRepository>();
            // Whitespace-only names are rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(name.Trim()))
            {
                throw new ArgumentNullException("name");
            }

            // Section values of 0 or below are rejected with ArgumentNullException, even though
            // the value is not null.
            if (section <= 0)
            {
                throw new ArgumentNullException("section");
            }

            var update = false;
            // Example: with Id 0, GetNextFreeId supplies the ID, say 17, and the INSERT below
            // writes a row with ID 17.
            if (id <= 0)
            {
                id = structRepo.GetNextFreeId("DA_Category", false);
                update = true;
            }

            string sqlCommand;
            // Here the update flag actually selects the INSERT statement; it is true only when a
            // new ID was just allocated.
            if (update)
            {
                sqlCommand = "INSERT INTO DA_Category (" +
                                      "    Name, SectionId, SortNo, Flag, ID " +
                                      " ) VALUES (" +
                                      "    [Name:], [Section:], [SortNo:], [Flag:], [ID:] " +
                                      "); ";
            }
            else
            {
                sqlCommand = "UPDATE DA_Category " +
                "SET " +
                " Name = [Name:], " +
                " SectionId = [Section:], " +
                " SortNo = [SortNo:], " +
                " Flag = [Flag:] " +
                "WHERE ID = [ID:];";
            }

            // One parameter set serves both statements: in the INSERT the ID is a column value, in
            // the UPDATE it is the WHERE key.
            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, name),
                                            new OleDatabaseCommandParameter("Section", OleDbType.Integer, section),
                                            new OleDatabaseCommandParameter("SortNo", OleDbType.Integer, sortNo),
                                            new OleDatabaseCommandParameter("Flag", OleDbType.Boolean, flag),
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, id)
                                        };

            // Runs outside any transaction; an UPDATE for an unknown ID matches no row and raises
            // no error here.
            _dbi.ExecuteDBNonQuery(sqlCommand, commandParameters, false);
        }

        /// <summary>
        /// Reports whether another attribute in the same section already uses this name.
        /// </summary>
        public bool IsAttributeDefined(DynamicAttribute attribute)
        {
            // Name matching ignores case: the column is lower-cased in SQL and the parameter with
            // ToLower. The row being edited is excluded by ID.
            const string SqlCommand = "SELECT ID, ProductPart, SearchCategory FROM DA_Attributes WHERE LCase(Name) = [Name:] AND SectionId = [Section:] AND ID <> [ID:];";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, attribute.Name.ToLower()),
                                            new OleDatabaseCommandParameter("Section", OleDbType.Integer, (int)attribute.Section),
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, attribute.ID)
                                        };

            // Only the row count matters; the selected columns are not read.
            return _dbi.ExecuteDBQuery(SqlCommand, commandParameters, false).Rows.Count > 0;
        }

        /// <summary>
        /// Enum convenience overload that forwards the section's integer value.
        /// </summary>
        public bool IsCategoryDefined(int id, string name, DynamicAttributeSection section)
        {
            return this.IsCategoryDefined(id, name, (int)section);
        }

        /// <summary>
        /// Builds a throwaway category object carrying only Id, Name and Section for the duplicate
        /// check.
        /// </summary>
        public bool IsCategoryDefined(int id, string name, int section)
        {
            return this.IsCategoryDefined(
                new DynamicAttributeCategory
                {
                    Id = id,
                    Name = name,
                    Section = (DynamicAttributeSection)section
                });
        }

        /// <summary>
        /// Reports whether another category in the same section already has this name, ignoring the
        /// category's own row by ID.
        /// </summary>
        public bool IsCategoryDefined(DynamicAttributeCategory category)
        {
            // LIKE with the trimmed name and no added wildcards acts as a name comparison.
            const string SqlCommand = "SELECT ID FROM DA_Category WHERE Name like [Name:] AND SectionId = [Section:] AND ID <> [ID:];";

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, category.Name.Trim()),
                                            new OleDatabaseCommandParameter("Section", OleDbType.Integer, (int)category.Section),
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, category.Id)
                                        };

            // Any matching row counts as a duplicate.
            return _dbi.ExecuteDBQuery(SqlCommand, commandParameters, false).Rows.Count > 0;
        }

        /// <summary>
        /// Maps every DA_Category ID to its Name across all sections.
        /// </summary>
        public Dictionary<int, string> GetAllCategories()
        {
            return this.GetAllValuesWithinEnumTable("DA_Category");
        }

        /// <summary>
        /// Replaces the attribute's language-dependent links and then updates its DA_Attributes
        /// row, all in one transaction.
        /// </summary>
        public DbCommandTypeResult UpdateAttribute(DynamicAttribute attribute)
        {
            // The transaction opens before the try, so the rollback below covers only failures
            // inside the try.
            _dbi.BeginTransaction();
            const string SqlCommand = "UPDATE DA_Attributes " +
                                      "SET " +
                                      " Name = [Name:], " +
                                      " NameId = [NameId:], " +
                                      " TypeId = [Type:], " +
                                      " CategoryId = [Category:], " +
                                      " SectionId = [Section:], " +
                                      " SortIndex = [SortIndex:], " +
                                      " TypeNumber = [Number:], " +
                                      " ProductPart = [ProductPart:], " +
                                      " SearchCategory = [SearchCategory:]" +
                                      "WHERE ID = [ID:];";

            try
            {
                var structRepo = Locator.Resolve<StructureRepository>();
                // Old links are removed before the current list is saved, so links that are no
                // longer in the list do not remain.
                structRepo.DeleteAllLangDepInfoLinks(attribute.ID, true);
                // Saves the attribute's current language-dependent texts within the same
                // transaction.
                structRepo.SaveLangDepInfoList(attribute, true);

                var commandParameters = this.GetAttributeCommandParameter(attribute);

                // The WHERE clause uses attribute.ID, which must be the existing row's ID;
                // SaveAttribute routes here only when it is above 0.
                _dbi.ExecuteDBNonQuery(SqlCommand, commandParameters, true);

                // Commits the link changes and the row update together.
                _dbi.EndTransaction();
            }
            catch
            {
                _dbi.RollBackTransaction();
                throw;
            }

            // Returns Updated even when the UPDATE matched no row.
            return DbCommandTypeResult.Updated;
        }

        /// <summary>
        /// Creates the attribute's texts, node, link and DA_Attributes row in one transaction and
        /// writes the new node ID back into attribute.ID.
        /// </summary>
        public DbCommandTypeResult InsertAttribute(DynamicAttribute attribute)
        {
            _dbi.BeginTransaction();
            try
            {
            // Everything from here to EndTransaction is inside the try, so any failure rolls the
            // whole insert back.
            var structRepo = Locator.Resolve<StructureRepository>();
            // Runs before the parameters are built, and those parameters read
            // attribute.NameLDI.ID.
            structRepo.SaveLangDepInfoList(attribute, true); // save Name
            // The node ID becomes the attribute ID, so the DA_Attributes row and the node share
            // one key; it must be assigned before GetAttributeCommandParameter reads attribute.ID.
            attribute.ID = structRepo.CreateNewNode(attribute.NodeType, attribute.NodeSubType, string.Empty, true); // set id
            const string SqlCommand = "INSERT INTO DA_Attributes (" +
                                      "    Name, NameId, TypeId, CategoryId, SectionId, SortIndex, TypeNumber, ProductPart, SearchCategory ,ID " +
                                      " ) VALUES (" +
                                      "    [Name:], [NameId:], [Type:], [Category:], [Section:], [SortIndex:], [Number:], [ProductPart:], [SearchCategory:], [ID:] " +
                                      "); ";

            // Built after ID is set, so [ID:] gets the new node ID.
            var commandParameters = this.GetAttributeCommandParameter(attribute);

            //// create link between translatable object node and the new attribute node
            structRepo.CreateLinkIfNotExists(TopNode.TranslatableObject, TableNames.Productstructure, attribute.ID, TableNames.Productstructure, 0, true);

            // The row insert comes last, after the link exists.
            _dbi.ExecuteDBNonQuery(SqlCommand, commandParameters, true);

            // The transaction is ended on the success path. If any earlier call throws, it is
            // rolled back.
            _dbi.EndTransaction();
            }
            catch
            {
                // On failure attribute.ID keeps the node ID already assigned, even though that
                // node is rolled back.
                _dbi.RollBackTransaction();
                throw;
            }

            return DbCommandTypeResult.Inserted;
        }

        /// <summary>
        /// Builds the shared parameter set for both the UPDATE and the INSERT; its order matches
        /// the placeholder order in both statements, with ID last.
        /// </summary>
        private OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> GetAttributeCommandParameter(DynamicAttribute attribute)
        {
            // Name, ProductPart and SearchCategory are trimmed, TypeName is written as is, and
            // NameLDI must be set because its ID is read.
            return new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                   {
                       new OleDatabaseCommandParameter("Name", OleDbType.VarWChar, attribute.Name.Trim()),
                       new OleDatabaseCommandParameter("NameId", OleDbType.Integer, attribute.NameLDI.ID),
                       new OleDatabaseCommandParameter("Type", OleDbType.Integer, (int)attribute.AttributeType),
                       new OleDatabaseCommandParameter("Category", OleDbType.Integer, attribute.CategoryId),
                       new OleDatabaseCommandParameter("Section", OleDbType.Integer, (int)attribute.Section),
                       new OleDatabaseCommandParameter("SortIndex", OleDbType.Integer, attribute.SortIndex),
                       new OleDatabaseCommandParameter("Number", OleDbType.VarWChar, attribute.TypeName),
                       new OleDatabaseCommandParameter("ProductPart", OleDbType.VarWChar, attribute.ProductPart.Trim()),
                       new OleDatabaseCommandParameter("SearchCategory", OleDbType.VarWChar, attribute.SearchCategory.Trim()),
                       new OleDatabaseCommandParameter("ID", OleDbType.Integer, attribute.ID)
                   };
        }

        /// <summary>
        /// Loads every row of the table with no filter.
        /// </summary>
        private Dictionary<int, string> GetAllValuesWithinEnumTable(string table)
        {
            // With an empty suffix the query is "SELECT * FROM DA_Section ;" for the DA_Section
            // table.
            return this.GetAllValuesWithinEnumTable(table, string.Empty);
        }

        /// <summary>
        /// The second argument is appended after the table name, so it must be valid SQL such as a
        /// WHERE clause, or empty.
        /// </summary>
        private Dictionary<int, string> GetAllValuesWithinEnumTable(string table, string sqlInjection)
        {
            // Both strings are formatted straight into the statement, which is why no parameters
            // are passed below.
            var sqlCommand = string.Format("SELECT * FROM {0} {1};", table, sqlInjection);

            var dataTable = _dbi.ExecuteDBQuery(sqlCommand, null, false);

            var result = new Dictionary<int, string>();
            foreach (DataRow r in dataTable.Rows)
            {
                // Every row must have ID and Name columns; other columns are ignored.
                var key = Convert.ToInt32(r["ID"]);
                var value = Convert.ToString(r["Name"]);
                // Dictionary.Add throws ArgumentException if two rows share an ID.
                result.Add(key, value);
            }

            return result;
        }

        // Löscht aus der angegebenen Tabelle die Zeile mit der angegebenen Id
        private void RemoveDataSetById(string table, int id)
        {
            // The table name is formatted in, while the ID is bound as a parameter.
            var sqlCommand = string.Format("DELETE FROM {0} WHERE ID = [ID:];", table);

            var commandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                                        {
                                            new OleDatabaseCommandParameter("ID", OleDbType.Integer, id)
                                        };

            // Holds the number of rows the DELETE affected.
            var resultCode = _dbi.ExecuteDBNonQuery(sqlCommand, commandParameters, false);

            // Zero affected rows means the ID was absent, and that is treated as an error instead
            // of a silent no-op.
            if (resultCode == 0)
            {
                throw new InvalidDataException("Could not remove value from table: " + table);
            }
        }
    }
}
