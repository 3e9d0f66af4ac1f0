/*
 * Stores and queries accessory data in a node-based OLE DB database: accessory and modification
 * nodes, accessory combinations identified by a hash of their member ids, and the link rows that
 * tie a luminaire article or a lamp node to a combination and, optionally, a modification node.
 * Each combination is kept in two tables: AccessoryCombinationData holds its id and hash, and
 * AccessoryCombinations holds one row per member with its position. ArticleAccessoryModifications
 * and LampAccessoryModifications hold the luminaire and lamp links. Node work such as creating
 * nodes, saving information lists, links and files, and cleanup is handed to StructureRepository,
 * FileRepository, LampRepository and SpectrumRepository, which each method resolves through
 * Locator when it runs. Most methods take a transaction flag and forward it to their queries. The
 * node save methods treat an ID of -1 as a new record, and for an existing record they clear the
 * old links before writing them again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Linq;
using Dial.Data.OleDatabases;
using Dial.Dialux.LuminaireData;
using DialuxDatabaseStructure.Repositories;
using DialuxDatabaseStructure;
using OleDatabaseCommandParameterCollection = Dial.Data.OleDatabases.OleDatabaseCommandParameterCollection<Dial.Data.OleDatabases.OleDatabaseCommandParameter>;

namespace Structure.Repositories
{
    /// <summary>
    /// Repository for accessories, modifications and accessory combinations, built on
    /// DataRepository, whose ExecuteDBQuery and ExecuteDBNonQuery run every statement here. The
    /// [Name:] markers in the SQL text line up with the named parameters in each collection.
    /// </summary>
    internal class AccessoryRepository : DataRepository
    {
        /// <summary>
        /// Hands the database interface to the base repository, which owns the connection used by
        /// every query in this class.
        /// </summary>
        public AccessoryRepository(DBI.DBI dbi) : base(dbi) { }
        #region Helper Functions

        /// <summary>
        /// Sets the modification on an existing lamp link row found by lamp node and combination.
        /// Returns true only when exactly one row changed. If no link row exists, the method
        /// inserts nothing and returns false, so callers must create the row first with
        /// SaveLampAccessoryCombiModification.
        /// </summary>
        public bool UpdateLampModificationLink(int articleNodeId, int combiId, int modificationId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ModificationID", OleDbType.Integer, modificationId),
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            // The comparison with 1 also reports false when several rows share the same lamp and
            // combination, even though all of them were updated.
            return ExecuteDBNonQuery("UPDATE LampAccessoryModifications SET ModificationId = [ModificationID:] WHERE LampNodeId=[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction) == 1;
        }

        /// <summary>
        /// Luminaire counterpart of UpdateLampModificationLink, working on
        /// ArticleAccessoryModifications. It returns true only for a single affected row, and false
        /// when the article has no link to the combination.
        /// </summary>
        public bool UpdateLuminaireModificationLink(int articleNodeId, int combiId, int modificationId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ModificationID", OleDbType.Integer, modificationId),
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            return ExecuteDBNonQuery("UPDATE ArticleAccessoryModifications SET ModificationId = [ModificationID:] WHERE ArticleNodeId=[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction) == 1;
        }

        /// <summary>
        /// Gets a Modification node Id of lamp from ModificationID.
        /// </summary>
        public int GetModificationNodeIdForLamp(int articleNodeId, int combiId, bool transaction) 
        {
            // The lookup key is the pair of lamp node and combination, the same key used by the
            // update, insert and delete methods for lamp links.
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            DataTable tab = ExecuteDBQuery("SELECT ModificationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction);
            // Only the first row is read. A missing row and a row whose ModificationId is null
            // both end in -1, so callers cannot tell the two cases apart.
            if (tab != null && tab.Rows.Count > 0)
            {
                DataRow row = tab.Rows[0];
                if (row["ModificationId"] != DBNull.Value)
                    return Convert.ToInt32(row["ModificationId"]);
            }

            // -1 is the "no modification" value. It matches the -1 that the save methods treat as
            // "new record", so it must not be passed on as a real node id.
            return -1;
        }

        /// <summary>
        /// Gets a Modification node Id of luminaire from ModificationID.
        /// </summary>
        public int GetModificationNodeIdForLuminaire(int articleNodeId, int combiId, bool transaction)
        {
            // Same lookup as the lamp variant, but against the luminaire link table, keyed by
            // article node and combination.
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            DataTable tab = ExecuteDBQuery("SELECT ModificationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction);
            // A link saved with the two-argument SaveLuminaireAccessoryCombiModification has no
            // ModificationId given. If that column then holds null, this check returns -1.
            if (tab != null && tab.Rows.Count > 0)
            {
                DataRow row = tab.Rows[0];
                if (row["ModificationId"] != DBNull.Value)
                    return Convert.ToInt32(row["ModificationId"]);
            }

            return -1;
        }

        /// <summary>
        /// Gets accessory combination IDs for selected luminaire.
        /// </summary>
        public List<int> GetAccessoryCombinationsFromSelectedLuminaire(int articleNodeId, bool transaction)
        {
            // The list keeps the database's row order and any duplicates. An article without links
            // yields an empty list, not null.
            var accessoryCombinations = new List<int>();

            OleDatabaseCommandParameterCollection parameter = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId)
            };

            // Reads every combination linked to this article, whether or not a modification is
            // attached.
            DataTable accessoryCombiIdTable = ExecuteDBQuery("SELECT AccessoryCombinationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:]", parameter, transaction);
            if (accessoryCombiIdTable != null)
            {
                foreach (DataRow row in accessoryCombiIdTable.Rows)
                {
                    // Convert.ToInt32 throws on a null AccessoryCombinationId, so each link row
                    // must carry a combination id.
                    int accessoryCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                    accessoryCombinations.Add(accessoryCombiId);
                }
            }

            return accessoryCombinations;
        }

        /// <summary>
        /// Gets accessory combination IDs for selected luminaire set.
        /// </summary>
        public List<int> GetAccessoryCombinationsFromSelectedLuminaire(List<int> articleNodeIds, bool transaction)
        {
            // A single id goes straight to the single-node overload, so the one-element case gives
            // exactly what that overload returns. An empty list skips the loop and returns an
            // empty list. A null list throws at Count.
            if (articleNodeIds.Count == 1)
            {
                return GetAccessoryCombinationsFromSelectedLuminaire(articleNodeIds[0], transaction);
            }

            // Holds the running intersection: the combinations that every article seen so far is
            // linked to.
            var accessoryCombinations = new List<int>();
            int count = 0;
            // Example: articles A with combinations {1,2,3} and B with {2,3,4}. After A the result
            // is [1,2,3]. At B, 1 is missing from B's list, so it is removed and [2,3] is
            // returned.
            foreach (int articleNodeId in articleNodeIds)
            {
                // Combinations of the current article only, compared against the running result
                // below.
                var tmpAccessoryCombinations = new List<int>();

                OleDatabaseCommandParameterCollection parameter = new OleDatabaseCommandParameterCollection()
                {
                    new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId)
                };

                DataTable accessoryCombiIdTable = ExecuteDBQuery("SELECT AccessoryCombinationId FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:]", parameter, transaction);
                if (accessoryCombiIdTable != null)
                {
                    foreach (DataRow row in accessoryCombiIdTable.Rows)
                    {
                        int accessoryCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                        tmpAccessoryCombinations.Add(accessoryCombiId);
                    }
                }

                // The first article seeds the result (else branch). Each later article can only
                // shrink it, never add to it.
                if (count > 0)
                {
                    // Ids are gathered first and removed afterwards, because removing from
                    // accessoryCombinations while iterating over it with foreach would throw.
                    var toDelete = new List<int>();

                    foreach (int id in accessoryCombinations)
                    {
                        if (!tmpAccessoryCombinations.Contains(id))
                        {
                            toDelete.Add(id);
                        }
                    }

                    foreach (int id in toDelete)
                    {
                        // List.Remove drops one occurrence per call. If the first article listed
                        // an id twice, toDelete also holds it twice, so both copies go.
                        accessoryCombinations.Remove(id);
                    }
                }
                else
                {
                    accessoryCombinations.AddRange(tmpAccessoryCombinations);
                }

                count++;

                // Once the intersection is empty, no later article can bring an id back, so the
                // remaining queries are skipped.
                if (accessoryCombinations.Count == 0)
                {
                    break;
                }
            }
            

            return accessoryCombinations;
        }

        /// <summary>
        /// Gets accessory combination IDs for selected lamp.
        /// </summary>
        public List<int> GetAccessoryCombinationsFromSelectedLamp(int lampNodeId, bool transaction)
        {
            // Same lookup as the luminaire single-node overload, against
            // LampAccessoryModifications keyed by lamp node.
            var accessoryCombinations = new List<int>();

            OleDatabaseCommandParameterCollection parameter = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.Integer, lampNodeId)
            };

            DataTable accessoryCombiIdTable = ExecuteDBQuery("SELECT AccessoryCombinationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:]", parameter, transaction);
            if (accessoryCombiIdTable != null)
            {
                foreach (DataRow row in accessoryCombiIdTable.Rows)
                {
                    int accessoryCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                    accessoryCombinations.Add(accessoryCombiId);
                }
            }

            return accessoryCombinations;
        }

        /// <summary>
        /// Gets accessory combination IDs for selected lamp set.
        /// </summary>
        public List<int> GetAccessoryCombinationsFromSelectedLamp(List<int> lampNodeIds, bool transaction)
        {
            // Lamp counterpart of the luminaire set overload. A single lamp delegates to the
            // single-node overload, and an empty list returns an empty list.
            if (lampNodeIds.Count == 1)
            {
                return GetAccessoryCombinationsFromSelectedLamp(lampNodeIds[0], transaction);
            }

            var accessoryCombinations = new List<int>();
            int count = 0;
            // Intersects the combination ids of all lamps in order. For example, lamps with {5,6}
            // and {6} leave [6].
            foreach (int lampNodeId in lampNodeIds)
            {
                var tmpAccessoryCombinations = new List<int>();

                OleDatabaseCommandParameterCollection parameter = new OleDatabaseCommandParameterCollection()
                {
                    new OleDatabaseCommandParameter("LampNodeId", OleDbType.Integer, lampNodeId)
                };

                DataTable accessoryCombiIdTable = ExecuteDBQuery("SELECT AccessoryCombinationId FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:]", parameter, transaction);
                if (accessoryCombiIdTable != null)
                {
                    foreach (DataRow row in accessoryCombiIdTable.Rows)
                    {
                        int accessoryCombiId = Convert.ToInt32(row["AccessoryCombinationId"]);
                        tmpAccessoryCombinations.Add(accessoryCombiId);
                    }
                }

                // The first lamp seeds the result. Later lamps only remove ids they do not share.
                if (count > 0)
                {
                    var toDelete = new List<int>();

                    foreach (int id in accessoryCombinations)
                    {
                        if (!tmpAccessoryCombinations.Contains(id))
                        {
                            toDelete.Add(id);
                        }
                    }

                    foreach (int id in toDelete)
                    {
                        accessoryCombinations.Remove(id);
                    }
                }
                else
                {
                    accessoryCombinations.AddRange(tmpAccessoryCombinations);
                }

                count++;

                // Stops early once no shared combination is left.
                if (accessoryCombinations.Count == 0)
                {
                    break;
                }
            }


            return accessoryCombinations;
        }

        /// <summary>
        /// Builds the key that identifies a combination by its members. SaveAccessoryCombination
        /// and GetAccessoryCombination rely on this to find existing combinations. The input is
        /// copied, so sorting does not change the caller's sequence.
        /// </summary>
        public string ComputeAccessoryCombinationHash(IEnumerable<int> accessoryNodeIds, bool accessoryOrderMatters)
        {
            List<int> orderedAccessoryNodeIds = new List<int>(accessoryNodeIds);

            // When order does not matter, sorting makes [5,3] and [3,5] give the same text. When
            // it does matter they hash differently.
            if (!accessoryOrderMatters)
            {
                orderedAccessoryNodeIds.Sort();
            }

            var sb = new System.Text.StringBuilder();
            foreach (int id in orderedAccessoryNodeIds)
            {
                // Each id is wrapped in plus signs, so [3,5] becomes "+3++5+". The separators keep
                // [1,23] ("+1++23+") apart from [12,3] ("+12++3+").
                sb.Append("+" + id + "+");
            }

            // The hash string is what AccessoryCombinationData.HashValue stores and is queried by,
            // so any change to this text format stops existing combinations from being found.
            return Dial.Security.Cryptography.SHA256Hash.ComputeHash(sb.ToString());
        }

        /// <summary>
        /// Returns the member accessory node ids of a combination in the positions saved by
        /// SaveAccessoryCombination. An unknown id gives an empty list.
        /// </summary>
        public List<int> GetAccessoriesFromCombination(int combiId, bool transaction)
        {
            List<int> accessories = new List<int>();
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("Id", OleDbType.Integer, combiId)
            };

            // ORDER BY OrderNo gives back the order of the list passed to
            // SaveAccessoryCombination, even for combinations whose hash ignored order.
            DataTable tab = ExecuteDBQuery("SELECT AccessoryNodeId FROM AccessoryCombinations WHERE ID=[Id:] ORDER BY OrderNo", par, transaction);
            if (tab != null)
            {
                foreach (DataRow row in tab.Rows)
                {
                    int accessoryId = Convert.ToInt32(row["AccessoryNodeId"]);
                    accessories.Add(accessoryId);
                }
            }

            return accessories;
        }

        /// <summary>
        /// Gets all luminaire accessories by type.
        /// StructureEnums.AccessoryType
        /// </summary>
        public List<int> GetLuminaireAccessoriesByType(StructureEnums.AccessoryType accessoryType, bool transaction) 
        {
            // Passes node sub type 0 as the product filter of the shared query.
            return GetAccessoriesByType(accessoryType, 0, transaction);
        }

        /// <summary>
        /// Gets all lamp accessories by type.
        /// </summary>
        public List<int> GetLampAccessoriesByType(StructureEnums.AccessoryType accessoryType, bool transaction)
        {
            // Passes node sub type 2 as the product filter. It differs from the luminaire variant
            // only in this value.
            return GetAccessoriesByType(accessoryType, 2, transaction);
        }

        /// <summary>
        /// Finds nodes of a fixed node type and the given sub type that are linked to an
        /// information entry of a fixed type whose numeric content equals the accessory type.
        /// </summary>
        private List<int> GetAccessoriesByType(StructureEnums.AccessoryType accessoryType, int productType, bool transaction)
        {
            var accessories = new List<int>();
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ProductType", OleDbType.Integer, productType),
                new OleDatabaseCommandParameter("AccessoryType", OleDbType.Integer, (int)accessoryType)
            };

            // The join walks Node to InformationLink (parent to child) to Information, so a node
            // is returned once for each matching information entry linked to it.
            string statement = @"SELECT Node.ID
                                      FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID
                                      WHERE Node.NodeTypeID=28 AND Node.NodeSubTypeID=[ProductType:] AND Information.NumericContent=[AccessoryType:] AND Information.InformationTypeID=37";
            DataTable tab = ExecuteDBQuery(statement, par, transaction);
            if (tab != null)
            {
                foreach (DataRow row in tab.Rows)
                {
                    int id = Convert.ToInt32(row["ID"]);
                    accessories.Add(id);
                }
            }
            return accessories;
        }

        /// <summary>
        /// Looks up an existing combination by the hash from ComputeAccessoryCombinationHash.
        /// Returns the id of the first match, or -1 when none exists or the id is null.
        /// </summary>
        public int GetAccessoryCombination(string hash, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("HashValue", OleDbType.VarWChar, hash)
            };

            // The hash is passed as a wide-character string parameter, the same type used when
            // SaveAccessoryCombination inserts it.
            var dtComb = ExecuteDBQuery("SELECT ID FROM AccessoryCombinationData WHERE HashValue=[HashValue:]", par, transaction);
            if (dtComb != null && dtComb.Rows.Count > 0 && dtComb.Rows[0][0] != DBNull.Value)
            {
                return Convert.ToInt32(dtComb.Rows[0][0]);
            }

            return -1;
        }

        /// <summary>
        /// Total number of uses of a combination: luminaire link rows plus templates whose content
        /// mentions it. Zero from both sources gives 0.
        /// </summary>
        public int GetLuminaireAccessoryCombinationUseCount(int combiId, bool transaction)
        {
            // Both counts are separate queries and are simply added, so a combination referenced
            // by 2 articles and 1 template reports 3.
            var useInArticleCount = GetLuminaireAccessoryCombinationUseInArticleCount(combiId, transaction);
            var useInTemplateCount = GetAccessoryCombinationUseInTemplateCount(combiId, transaction);

            return useInArticleCount + useInTemplateCount;
        }

        /// <summary>
        /// Same total for lamps: lamp link rows plus the same template count used for luminaires.
        /// </summary>
        public int GetLampAccessoryCombinationUseCount(int combiId, bool transaction)
        {
            var useInArticleCount = GetLampAccessoryCombinationUseInArticleCount(combiId, transaction);
            var useInTemplateCount = GetAccessoryCombinationUseInTemplateCount(combiId, transaction);

            return useInArticleCount + useInTemplateCount;
        }

        /// <summary>
        /// Counts lamp link rows for the combination. 0 is returned when the query gives no usable
        /// value.
        /// </summary>
        private int GetLampAccessoryCombinationUseInArticleCount(int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            var dtComb = ExecuteDBQuery("SELECT COUNT(LampNodeId) FROM LampAccessoryModifications WHERE AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction);
            if (dtComb != null && dtComb.Rows.Count > 0 && dtComb.Rows[0][0] != DBNull.Value)
            {
                return Convert.ToInt32(dtComb.Rows[0][0]);
            }

            return 0;
        }

        /// <summary>
        /// Counts luminaire article link rows for the combination, with the same 0 fallback as the
        /// lamp count.
        /// </summary>
        private int GetLuminaireAccessoryCombinationUseInArticleCount(int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            var dtComb = ExecuteDBQuery("SELECT COUNT(ArticleNodeId) FROM ArticleAccessoryModifications WHERE AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction);
            if (dtComb != null && dtComb.Rows.Count > 0 && dtComb.Rows[0][0] != DBNull.Value)
            {
                return Convert.ToInt32(dtComb.Rows[0][0]);
            }

            return 0;
        }

        /// <summary>
        /// Counts nodes of a fixed node and sub type that carry a defined information entry of a
        /// fixed type whose text content contains the combination id followed by '#'.
        /// </summary>
        private int GetAccessoryCombinationUseInTemplateCount(int combiId, bool transaction)
        {
            string statement = @"SELECT Count(Node.ID) AS AnzahlvonID FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID WHERE (((Node.NodeTypeID)=21) AND ((Node.NodeSubTypeID)=48) AND ((Information.DialDefined)=1) AND ((Information.InformationTypeID)=41) AND ((Information.[Content]) LIKE ""%[ContentToFind:]%""));";
            // The id is pasted into the SQL text instead of bound as a parameter, because the
            // marker sits inside a quoted LIKE literal. Example: combiId 12 turns the pattern into
            // "%12#%".
            statement = statement.Replace("[ContentToFind:]", string.Format("{0}#", combiId));
            // Zero is returned when no template matches.
            using (var dtComb = ExecuteDBQuery(statement, transaction: transaction))
            {
                // The table is disposed by the using block once the count has been read.
                if (dtComb != null && dtComb.Rows.Count > 0 && dtComb.Rows[0][0] != DBNull.Value)
                {
                    return Convert.ToInt32(dtComb.Rows[0][0]);
                }
            }

            return 0;
        }
        #endregion

        #region Repository Functions
        /// <summary>
        /// True when at least one luminaire link row exists for the article and combination. A null
        /// count or an empty result counts as false.
        /// </summary>
        public bool HasLuminaireAccessoryCombination(int articleNodeId, int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            var dt = ExecuteDBQuery("SELECT COUNT(ArticleNodeId) FROM ArticleAccessoryModifications WHERE ArticleNodeId=[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction);

            // The checks run left to right, so a null table or a missing row returns false before
            // any conversion is tried.
            return dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value && Convert.ToInt32(dt.Rows[0][0]) > 0;
        }

        /// <summary>
        /// Lamp counterpart of HasLuminaireAccessoryCombination. The parameter named articleNodeId
        /// is matched against LampNodeId.
        /// </summary>
        public bool HasLampAccessoryCombination(int articleNodeId, int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            var dt = ExecuteDBQuery("SELECT COUNT(LampNodeId) FROM LampAccessoryModifications WHERE LampNodeId=[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]", par, transaction);

            return dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value && Convert.ToInt32(dt.Rows[0][0]) > 0;
        }

        /// <summary>
        /// Returns the id of the combination with these members, creating it only if its hash is
        /// not stored yet. Calling it twice with the same ids gives the same id, and only the first
        /// call writes rows.
        /// </summary>
        public int SaveAccessoryCombination(List<int> accessoryIds, bool accessoryOrderMatters, bool transaction)
        {
            var hash = ComputeAccessoryCombinationHash(accessoryIds, accessoryOrderMatters);
            // The existence check goes only by hash, so the accessoryOrderMatters value used here
            // must match the one used when the combination was first saved, or a second
            // combination is created.
            var combiId = GetAccessoryCombination(hash, transaction);

            if (combiId == -1)
            {
                // The new id is taken from StructureRepository for the AccessoryCombinations table
                // and is then used for rows in both combination tables.
                combiId = Locator.Resolve<StructureRepository>().GetNextFreeId("AccessoryCombinations", transaction);
                string statement = "INSERT INTO AccessoryCombinationData (ID, HashValue) VALUES ([ID:], [HashValue:])";
                OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
                {
                    new OleDatabaseCommandParameter("ID", OleDbType.Integer, combiId),
                    new OleDatabaseCommandParameter("HashValue", OleDbType.VarWChar, hash)
                };

                // The data row holding the hash is written before the member rows.
                // DeleteAccessoryCombination removes both tables' rows for the id.
                ExecuteDBNonQuery(statement, par, transaction);

                statement = "INSERT INTO AccessoryCombinations (ID, AccessoryNodeId, OrderNo) VALUES ([CombinationId:], [AccessoryNodeId:], [OrderNo:])";
                // OrderNo counts from 0 in list order. For example, [7,4] stores (id,7,0) and
                // (id,4,1), and GetAccessoriesFromCombination returns [7,4].
                var count = 0;
                foreach (var accId in accessoryIds)
                {
                    par = new OleDatabaseCommandParameterCollection()
                    {
                        new OleDatabaseCommandParameter("CombinationId", OleDbType.Integer, combiId),
                        new OleDatabaseCommandParameter("AccessoryNodeId", OleDbType.Integer, accId),
                        new OleDatabaseCommandParameter("OrderNo", OleDbType.Integer, count)
                    };
                    ExecuteDBNonQuery(statement, par, transaction);
                    count++;
                }
            }

            return combiId;
        }

        /// <summary>
        /// Saves combination of luminaire and accessory combination.
        /// </summary>
        public bool SaveLuminaireAccessoryCombiModification(int articleNodeId, int combiId, int modificationId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.VarWChar, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId),
                new OleDatabaseCommandParameter("ModificationId", OleDbType.Integer, modificationId),
            };

            return ExecuteDBNonQuery("INSERT INTO ArticleAccessoryModifications (ArticleNodeId, AccessoryCombinationId, ModificationId) VALUES ([ArticleNodeId:], [AccessoryCombinationId:], [ModificationId:])", par, transaction) == 1;
        }

        /// <summary>
        /// Saves combination of luminaire and accessory combination.
        /// </summary>
        public bool SaveLuminaireAccessoryCombiModification(int articleNodeId, int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.VarWChar, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            return ExecuteDBNonQuery("INSERT INTO ArticleAccessoryModifications (ArticleNodeId, AccessoryCombinationId) VALUES ([ArticleNodeId:], [AccessoryCombinationId:])", par, transaction) == 1;
        }

        /// <summary>
        /// Saves combination of lamp and accessory combination.
        /// </summary>
        public bool SaveLampAccessoryCombiModification(int lampNodeId, int combiId, int modificationId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.VarWChar, lampNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId),
                new OleDatabaseCommandParameter("ModificationId", OleDbType.Integer, modificationId)
            };

            return ExecuteDBNonQuery("INSERT INTO LampAccessoryModifications (LampNodeId, AccessoryCombinationId, ModificationId) VALUES ([LampNodeId:], [AccessoryCombinationId:], [ModificationId:])", par, transaction) == 1;
        }

        /// <summary>
        /// Saves combination of lamp and accessory combination.
        /// </summary>
        public bool SaveLampAccessoryCombiModification(int lampNodeId, int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.VarWChar, lampNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            return ExecuteDBNonQuery("INSERT INTO LampAccessoryModifications (LampNodeId, AccessoryCombinationId) VALUES ([LampNodeId:], [AccessoryCombinationId:])", par, transaction) == 1;
        }

        /// <summary>
        /// Loads a modification node with its language-dependent texts (passing 0 as the second
        /// argument), its information list and its files. Lamp data is added only for sub type 2.
        /// </summary>
        public Modification GetModification(int nodeId, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            var repFile = Locator.Resolve<FileRepository>();
            var repLamp = Locator.Resolve<LampRepository>();

            Modification mod = new Modification()
            {
                ID = nodeId,
                LangDepInfos = repStructure.GetLanguageDependentInformationList(nodeId, 0, transaction),
                Infos = repStructure.GetInformationList(nodeId, transaction),
                Files = repFile.GetFileListUsingCache(nodeId, transaction)
            };

            // The sub type is read separately after the object is built. It decides whether
            // LampRepository is asked for lamp data, so other sub types keep LampData unset.
            mod.NodeSubType = repStructure.GetNodeSubTypeId(mod.ID, transaction);
            if (mod.NodeSubType == 2)
            {
                mod.LampData = repLamp.GetLampData(nodeId, transaction);
            }

            return mod;
        }

        /// <summary>
        /// Removes a modification by deleting the links of its sub nodes of type 30 first, then its
        /// own links, and finally calling CleanUpDatabase. The node row is not deleted directly
        /// here.
        /// </summary>
        public void DeleteModification(int nodeId, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            // Sub nodes are handled before the parent's links are removed, because GetSubNodes
            // looks them up from the parent.
            foreach (var node in repStructure.GetSubNodes(nodeId, 30, transaction))
            {
                repStructure.DeleteNodeLinks(node.Id, transaction);
            }

            repStructure.DeleteNodeLinks(nodeId, transaction);

            // Cleanup runs last, once all links of the modification and its sub nodes are gone.
            repStructure.CleanUpDatabase(transaction);
        }

        /// <summary>
        /// Deletes an accessory by removing its node links and then calling CleanUpDatabase, the
        /// same pattern DeleteModification uses without the sub node step.
        /// </summary>
        public void DeleteAccessory(int nodeId, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();

            repStructure.DeleteNodeLinks(nodeId, transaction);

            repStructure.CleanUpDatabase(transaction);
        }

        /// <summary>
        /// Loads a combination node and fills Modifications by calling GetModification for each sub
        /// node of type 30, so each child is loaded in full, including lamp data.
        /// </summary>
        public ModificationCombi GetModificationCombi(int nodeId, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            var repFile = Locator.Resolve<FileRepository>();

            ModificationCombi modCombi = new ModificationCombi();
            modCombi.ID = nodeId;

            foreach (var node in repStructure.GetSubNodes(nodeId, 30, transaction))
            {
                // Children are added in the order GetSubNodes returns them.
                modCombi.Modifications.Add(GetModification(node.Id, transaction));
            }

            modCombi.LangDepInfos = repStructure.GetLanguageDependentInformationList(nodeId, 0, transaction);
            modCombi.Infos = repStructure.GetInformationList(nodeId, transaction);
            modCombi.Files = repFile.GetFileListUsingCache(nodeId, transaction);

            return modCombi;
        }

        /// <summary>
        /// Writes a modification combination and returns its node id. ID -1 creates a new node and
        /// stores the new id back in modCombi. Any other id rebuilds the links of an existing node.
        /// </summary>
        public int SaveModificationCombi(ModificationCombi modCombi, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            var repFile = Locator.Resolve<FileRepository>();

            if (modCombi.ID == -1)
            {
                // The new id is written back to the object before the info lists are saved,
                // because the save calls take it from modCombi.ID.
                int newAccessoryId = repStructure.CreateNewNode((int)StructureEnums.NodeType.AccessoryCombination, modCombi.NodeSubType, string.Empty, transaction);
                modCombi.ID = newAccessoryId;

                repStructure.SaveLangDepInfoList(modCombi, transaction);
                repStructure.SaveInformationList(modCombi, transaction);

                repFile.SaveFileList(modCombi.ID, modCombi.Files, transaction);

                // Links the node under the Dummy node type. CreateLinkIfNotExists adds no second
                // link on repeated saves.
                repStructure.CreateLinkIfNotExists(
                    (int)StructureEnums.NodeType.Dummy,
                    StructureEnums.TableNames.Node,
                    modCombi.ID,
                    StructureEnums.TableNames.Node);

                foreach (Modification mod in modCombi.Modifications)
                {
                    var modId = mod.ID;
                    // LinkOnly modifications are linked by their existing ID without being saved.
                    // All others go through SaveModification, which may create them and returns
                    // the id to link.
                    if (!mod.LinkOnly)
                    {
                        modId = SaveModification(mod, transaction);
                    }
                    repStructure.CreateLinkIfNotExists(
                        modCombi.ID,
                        StructureEnums.TableNames.Node,
                        modId,
                        StructureEnums.TableNames.Node);
                }

                // The new-node path returns without CleanUpDatabase, since no old links were
                // removed.
                return modCombi.ID;
            }

            // For an existing combination, the links of all current type-30 sub nodes are cleared
            // first. Then the parent's links to those children are removed, so only the
            // modifications in the object are linked again below.
            foreach (var node in repStructure.GetSubNodes(modCombi.ID, 30, transaction))
            {
                repStructure.DeleteNodeLinks(node.Id, transaction);
            }

            repStructure.DeleteNodeLinkByChildNodeType(modCombi.ID, 30, transaction);

            // Old info and language-dependent links are dropped before saving again, otherwise the
            // old entries would stay linked next to the new ones.
            repStructure.DeleteAllInfoLinks(modCombi.ID, transaction);
            repStructure.DeleteAllLangDepInfoLinks(modCombi.ID, transaction);

            repStructure.SaveLangDepInfoList(modCombi, transaction);
            repStructure.SaveInformationList(modCombi, transaction);

            repFile.SaveFileList(modCombi.ID, modCombi.Files, transaction);

            repStructure.CreateLinkIfNotExists(
                (int)StructureEnums.NodeType.Dummy,
                StructureEnums.TableNames.Node,
                modCombi.ID,
                StructureEnums.TableNames.Node);

            // Same save-or-link step as the new-node path, now rebuilding the child links that
            // were removed above.
            foreach (Modification mod in modCombi.Modifications)
            {
                var modId = mod.ID;
                if (!mod.LinkOnly)
                {
                    modId = SaveModification(mod, transaction);
                }
                repStructure.CreateLinkIfNotExists(
                    modCombi.ID,
                    StructureEnums.TableNames.Node,
                    modId,
                    StructureEnums.TableNames.Node);
            }

            // Cleanup runs after the links are rebuilt, so it only sees what the old state left
            // behind.
            repStructure.CleanUpDatabase(transaction);

            return modCombi.ID;
        }

        /// <summary>
        /// Saves a modification node and returns its id. ID -1 creates a node and writes the new id
        /// into mod. Otherwise the info and language-dependent links are replaced. Lamp data is
        /// then inserted or updated.
        /// </summary>
        public int SaveModification(Modification mod, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            var repFile = Locator.Resolve<FileRepository>();
            var repLamp = Locator.Resolve<LampRepository>();

            if (mod.ID == -1)
            {
                // The node is created with the Modification node type and the sub type taken from
                // the object.
                int newModId = repStructure.CreateNewNode((int)StructureEnums.NodeType.Modification, mod.NodeSubType, string.Empty, transaction);
                mod.ID = newModId;

                repStructure.SaveLangDepInfoList(mod, transaction);
                repStructure.SaveInformationList(mod, transaction);

                repFile.SaveFileList(mod.ID, mod.Files, transaction);
            }
            else
            {
                // cleanup old references links.
                repStructure.DeleteAllInfoLinks(mod.ID, transaction);
                repStructure.DeleteAllLangDepInfoLinks(mod.ID, transaction);

                repStructure.SaveLangDepInfoList(mod, transaction);
                repStructure.SaveInformationList(mod, transaction);

                repFile.SaveFileList(mod.ID, mod.Files, transaction);
            }

            // Both paths link the node under the Dummy node type. The IfNotExists call keeps this
            // from adding a second link on updates.
            repStructure.CreateLinkIfNotExists(
                (int)StructureEnums.NodeType.Dummy,
                StructureEnums.TableNames.Node,
                mod.ID,
                StructureEnums.TableNames.Node);

            if (mod.LampData != null)
            {
                // A negative lamp data ID marks new lamp data. It gets a fresh LampData id, is
                // inserted, and is then linked to the modification node. A non-negative ID is
                // updated in place.
                if (mod.LampData.ID < 0)
                {
                    int dataId = repStructure.GetNextFreeId("LampData", transaction);
                    mod.LampData.ID = dataId;
                    repLamp.SaveLampData(mod.LampData);
                    // The link is created only for new lamp data. Updated lamp data keeps the link
                    // it already has.
                    repStructure.CreateLink(
                        mod.ID,
                        StructureEnums.TableNames.Node,
                        mod.LampData.ID,
                        StructureEnums.TableNames.LampData);
                }
                else
                {
                    repLamp.UpdateLampData(mod.LampData);
                }
            }

            return mod.ID;
        }

        /// <summary>
        /// Loads an accessory node with its type, sub type, spectrum reference, language-dependent
        /// texts (second argument 0), information list and files, each from its own repository
        /// call.
        /// </summary>
        public Accessory GetAccessory(int nodeId, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            var repFile = Locator.Resolve<FileRepository>();
            var repSpectrum = Locator.Resolve<SpectrumRepository>();

            Accessory accessory = new Accessory()
            {
                ID = nodeId,
                NodeType = repStructure.GetNodeTypeId(nodeId, transaction),
                NodeSubType = repStructure.GetNodeSubTypeId(nodeId, transaction),
                SpectrumRef = repSpectrum.GetSpectrumByNodeId(nodeId, transaction),
                LangDepInfos = repStructure.GetLanguageDependentInformationList(nodeId, 0, transaction),
                Infos = repStructure.GetInformationList(nodeId, transaction),
                Files = repFile.GetFileListUsingCache(nodeId, transaction)
            };
            return accessory;
        }

        /// <summary>
        /// Saves an accessory and returns its node id. ID -1 creates the node, links the spectrum
        /// and adds a date entry. Any other ID replaces the existing links without adding a date
        /// entry.
        /// </summary>
        public int SaveAccessory(Accessory accessory, bool transaction)
        {
            var repStructure = Locator.Resolve<StructureRepository>();
            var repFile = Locator.Resolve<FileRepository>();
            var repSpectrum = Locator.Resolve<SpectrumRepository>();

            if (accessory.ID == -1)
            {
                // The node type is fixed to Accessory, and the sub type comes from the object.
                int newAccessoryId = repStructure.CreateNewNode((int)StructureEnums.NodeType.Accessory, accessory.NodeSubType, string.Empty, transaction);
                accessory.ID = newAccessoryId;

                repStructure.SaveLangDepInfoList(accessory, transaction);
                repStructure.SaveInformationList(accessory, transaction);

                repFile.SaveFileList(accessory.ID, accessory.Files, transaction);

                repStructure.CreateLinkIfNotExists(
                    (int)StructureEnums.NodeType.Dummy,
                    StructureEnums.TableNames.Node,
                    accessory.ID,
                    StructureEnums.TableNames.Node);

                if (accessory.SpectrumRef != null)
                {
                    // The spectrum is saved first only if the database has no spectrum with its ID
                    // (GetSpectrum returns ID -1), its own ID is not -1, and it has a label,
                    // DIALux type and content. Otherwise it is only linked.
                    if (repSpectrum.GetSpectrum(accessory.SpectrumRef.ID, transaction).ID == -1 && accessory.SpectrumRef.ID != -1
                    && !string.IsNullOrEmpty(accessory.SpectrumRef.Label) && accessory.SpectrumRef.Type == (int)StructureEnums.SpectrumType.DIALux &&
                    !string.IsNullOrEmpty(accessory.SpectrumRef.Content))
                    {
                        // A failed save throws ReferenceNotFoundException. Links and info already
                        // written for the accessory stay in place unless the caller's transaction
                        // is rolled back.
                        if (!repSpectrum.SaveSpectrum(accessory.SpectrumRef, transaction))
                            throw new ReferenceNotFoundException("Spectrum could not be saved.");

                        DBAEventArgs e = new DBAEventArgs()
                        {
                            MessageCode = 1,
                            Message = "Spectrum saved during accessory creation!",
                            MethodeName = "SaveAccessory",
                            ThrownException = null
                        };
                        // A debug event is raised so listeners learn that a spectrum was stored as
                        // a side effect.
                        OnOperationDebug(e);
                    }
                    repStructure.CreateLinkIfNotExists(
                        accessory.ID,
                        StructureEnums.TableNames.Node,
                        accessory.SpectrumRef.ID,
                        StructureEnums.TableNames.Spectrum);
                }
                // Adds a StockNoteDate information entry holding the current local time in
                // invariant-culture format. The new id comes from GetNextFreeId for the
                // Information table.
                try
                {
                    int newInfoId = repStructure.GetNextFreeId(StructureEnums.TableNames.Information.ToString(), true);
                    if (repStructure.SaveInformation(new Information()
                    {
                        Content = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                        DialDefined = 1,
                        ID = newInfoId,
                        InformationTypeID = (int)StructureEnums.InformationType.StockNoteDate
                    }))
                    {
                        // The link is made only when SaveInformation reports success. Any
                        // exception in this block is swallowed, so the accessory id is still
                        // returned.
                        repStructure.CreateLink(accessory.ID, StructureEnums.TableNames.Node, newInfoId, StructureEnums.TableNames.Information);
                    }
                }
                catch { }
                
                return accessory.ID;
            }

            // cleanup old references links.
            repStructure.DeleteAllInfoLinks(accessory.ID, transaction);
            repStructure.DeleteAllLangDepInfoLinks(accessory.ID, transaction);
            // Only links from this accessory whose child table is Spectrum are removed. Other link
            // kinds stay.
            repStructure.DeleteLinkByChildType(accessory.ID, (int)StructureEnums.TableNames.Spectrum, transaction);

            repStructure.SaveLangDepInfoList(accessory, transaction);
            repStructure.SaveInformationList(accessory, transaction);

            repFile.SaveFileList(accessory.ID, accessory.Files, transaction);

            repStructure.CreateLinkIfNotExists(
                (int)StructureEnums.NodeType.Dummy,
                StructureEnums.TableNames.Node,
                accessory.ID,
                StructureEnums.TableNames.Node);

            if (accessory.SpectrumRef != null)
            {
                // Same rule as on creation: a missing spectrum with a valid ID, label, DIALux type
                // and content is saved before it is linked.
                if (repSpectrum.GetSpectrum(accessory.SpectrumRef.ID, transaction).ID == -1 && accessory.SpectrumRef.ID != -1
                    && !string.IsNullOrEmpty(accessory.SpectrumRef.Label) && accessory.SpectrumRef.Type == (int)StructureEnums.SpectrumType.DIALux &&
                    !string.IsNullOrEmpty(accessory.SpectrumRef.Content))
                {
                    if (!repSpectrum.SaveSpectrum(accessory.SpectrumRef, transaction))
                        throw new ReferenceNotFoundException("Spectrum could not be saved.");

                    DBAEventArgs e = new DBAEventArgs()
                    {
                        MessageCode = 1,
                        Message = "Spectrum saved during accessory creation!",
                        MethodeName = "SaveAccessory",
                        ThrownException = null
                    };
                    OnOperationDebug(e);
                }
                // Whether or not the spectrum was just saved, the accessory is linked to
                // SpectrumRef.ID.
                repStructure.CreateLinkIfNotExists(
                    accessory.ID,
                    StructureEnums.TableNames.Node,
                    accessory.SpectrumRef.ID,
                    StructureEnums.TableNames.Spectrum);
            }

            return accessory.ID;
        }

        /// <summary>
        /// Counts how often an accessory is used through combinations: luminaire links plus lamp
        /// links. Only links whose article or lamp node exists in Node are counted, because of the
        /// inner join to Node.
        /// </summary>
        public int GetUsedCountOfAccessory(int accessoryNodeId, bool transaction)
        {
            int useForLampAccessory = 0;
            int useForLuminaireAccessory = 0;

            // Each row is one member row of a combination matched with one link row. An accessory
            // in a combination used by 3 articles counts 3.
            string statement = @"SELECT COUNT(c.ID) AS Used FROM ((AccessoryCombinations as c INNER JOIN ArticleAccessoryModifications AS m    ON c.ID = m.AccessoryCombinationId) INNER JOIN Node AS n    ON n.ID = m.ArticleNodeId) WHERE c.AccessoryNodeId = [AccessoryNodeId:]";

            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("AccessoryNodeId", OleDbType.Integer, accessoryNodeId)
            };

            var dt = ExecuteDBQuery(statement, par, transaction);
            // The same parameter collection is reused for the second query, since both use the
            // AccessoryNodeId marker.
            if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
            {
                useForLuminaireAccessory = Convert.ToInt32(dt.Rows[0][0]);
            }

            statement = @"SELECT COUNT(c.ID) AS Used FROM ((AccessoryCombinations as c INNER JOIN LampAccessoryModifications AS m    ON c.ID = m.AccessoryCombinationId) INNER JOIN Node AS n    ON n.ID = m.LampNodeId) WHERE c.AccessoryNodeId = [AccessoryNodeId:]";

            dt = ExecuteDBQuery(statement, par, transaction);
            if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
            {
                useForLampAccessory = Convert.ToInt32(dt.Rows[0][0]);
            }

            // Example: 2 luminaire uses and 1 lamp use give 3.
            return useForLuminaireAccessory + useForLampAccessory;
        }

        /// <summary>
        /// Returns the article node ids linked to any combination that contains the accessory. An
        /// article linked to several such combinations appears once for each link row.
        /// </summary>
        public List<int> GetArticlesToAccessory(int accessoryNodeId, bool transaction)
        {
            var articles = new List<int>();
            // The subquery picks the combination ids that list the accessory as a member. The
            // outer query then maps them to articles through the luminaire link table.
            string statement = @"SELECT ArticleNodeId FROM ArticleAccessoryModifications WHERE AccessoryCombinationId IN (
                                        SELECT ID FROM AccessoryCombinations WHERE AccessoryNodeId = [AccessoryNodeId:])";

            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("AccessoryNodeId", OleDbType.Integer, accessoryNodeId)
            };

            var dt = ExecuteDBQuery(statement, par, transaction);
            foreach (DataRow row in dt.Rows)
            {
                articles.Add(Convert.ToInt32(row[0]));
            }

            return articles;
        }

        /// <summary>
        /// Builds the accessory list for one sub type: id, name, number and optional EAN.
        /// Accessories whose stock-note status is Deleted are removed afterwards.
        /// </summary>
        private DataTable GetAccessoryListBySubType(int langID, int nodeSubType, bool transaction)
        {
            OleDatabaseCommandParameterCollection parameter = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("NodeType", System.Data.OleDb.OleDbType.Integer, (int)StructureEnums.NodeType.Accessory),
                new OleDatabaseCommandParameter("NodeSubType", OleDbType.Integer, nodeSubType),
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID),
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
            };

            // Name and number are inner joins on language-dependent types 0 and 1 for the given
            // language, so accessories lacking either are left out. EAN is a left join on
            // information type 31, so Ean can be null.
            var tab1 = ExecuteDBQuery(@"
                SELECT node.ID AS ID,
                    name.Content AS Name, num.Content as [Number], ean.Content AS Ean
    
                FROM ((((
                    SELECT *
                    FROM Node
                    WHERE NodeTypeID = [nodeType:] AND NodeSubTypeID = [nodeSubType:]) as node

                INNER JOIN (
                    SELECT link.ParentID AS ID, info.Content
                    FROM (LanguageDependentInfoLink AS link
                    INNER JOIN LanguageDependentInfo AS info ON
                        link.ChildID = info.ID)
                    WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 0 
                        AND info.LanguageID = [LangID:]) as name ON
                    name.ID = node.ID)

                INNER JOIN (
                    SELECT link.ParentID AS ID, info.Content
                    FROM (LanguageDependentInfoLink AS link
                    INNER JOIN LanguageDependentInfo AS info ON
                        link.ChildID = info.ID)
                    WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 1 
                        AND info.LanguageID = [LangID:]) as num on
                    num.ID = node.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, info.Content
                    FROM (InformationLink AS link
                    INNER JOIN Information AS info ON
                        link.ChildID = info.ID)
                    WHERE info.DialDefined = 1 
                        AND info.InformationTypeID = 31) as ean on
                    ean.ID = node.ID)", parameter, transaction);

            // The Deleted status is compared as text, because Information.Content holds it as a
            // string of the enum's number.
            var par1 = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)StructureEnums.InformationType.StockNoteStatus),
                new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)StructureEnums.NodeStockNoteStatusType.Deleted))
            };

            // Returns every node marked Deleted, not only accessories. The loop below matches
            // these against the accessory ids.
            var tab2 = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", par1, transaction);

            // Rows to drop are collected first, because removing rows from tab1 while iterating
            // over tab1.Rows with foreach would throw.
            var diffRows = new List<DataRow>();
            // Nested scan: each accessory row is compared with every deleted id, and the first
            // match ends the inner loop.
            foreach (DataRow rowAccessories in tab1.Rows)
            {
                foreach (DataRow rowStatus in tab2.Rows)
                {
                    if (Convert.ToInt32(rowAccessories["ID"]) == Convert.ToInt32(rowStatus["ID"]))
                    {
                        diffRows.Add(rowAccessories);
                        break;
                    }
                }
            }

            foreach(DataRow row in diffRows)
            {
                tab1.Rows.Remove(row);
            }
            
            // The returned table keeps the column layout of the first query, with deleted
            // accessories removed.
            return tab1;
        }

        /// <summary>
        /// Lists accessories of the Mechanical accessory type, using the enum value as the node sub
        /// type.
        /// </summary>
        public DataTable GetAccessoryList(int langID, bool transaction)
        {
            return GetAccessoryListBySubType(langID, (int)StructureEnums.AccessoryType.Mechanical, transaction);
        }

        /// <summary>
        /// Lists accessories of the LampExtension accessory type through the same query.
        /// </summary>
        public DataTable GetLampAccessoryList(int langID, bool transaction)
        {
            return GetAccessoryListBySubType(langID, (int)StructureEnums.AccessoryType.LampExtension, transaction);
        }

        /// <summary>
        /// Removes an article's link to a combination. When asked, it first deletes the linked
        /// modification node, and afterwards it can delete the combination itself.
        /// </summary>
        public void DeleteLuminaireAccessoryCombination(int articleNodeId, int combiId, bool deleteCombination, bool deleteModifications, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            string st;
            // The modification id has to be read before the link row is deleted below, because it
            // is stored only in that row.
            if (deleteModifications)
            {
                st = "SELECT ModificationId FROM ArticleAccessoryModifications WHERE ArticleNodeId =[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
                var dt = ExecuteDBQuery(st, par, transaction);
                if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                {
                    int modificationNodeId = Convert.ToInt32(dt.Rows[0][0]);
                    int modificationNodeType = Locator.Resolve<StructureRepository>().GetNodeTypeId(modificationNodeId, transaction);
                    int cModificationNodeType = Locator.Resolve<StructureRepository>().GetNodeTypeId(modificationNodeId, transaction);

                    // Only a node of type Modification or AccessoryCombination is passed to
                    // DeleteModification. Any other node type leaves the referenced node
                    // untouched.
                    if (modificationNodeType == (int)StructureEnums.NodeType.Modification || cModificationNodeType == (int)StructureEnums.NodeType.AccessoryCombination)
                  {
                        DeleteModification(modificationNodeId, transaction);
                    }
                }
            }

            // The link row is deleted whether or not a modification was found or deleted.
            st = "DELETE FROM ArticleAccessoryModifications WHERE ArticleNodeId =[ArticleNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
            ExecuteDBNonQuery(st, par, transaction);

            // Deleting the combination removes its member and data rows for every user. The
            // use-count methods show whether other links still refer to it.
            if (deleteCombination)
            {
                DeleteAccessoryCombination(combiId, transaction);
            }
        }

        /// <summary>
        /// Lamp counterpart of DeleteLuminaireAccessoryCombination: optional modification delete,
        /// then the link row, then optionally the combination rows.
        /// </summary>
        public void DeleteLampAccessoryCombination(int lampNodeId, int combiId, bool deleteCombination, bool deleteModifications, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("LampNodeId", OleDbType.Integer, lampNodeId),
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };

            string st;
            if (deleteModifications)
            {
                // Reads the lamp link's modification id before the row is deleted.
                st = "SELECT ModificationId FROM LampAccessoryModifications WHERE LampNodeId =[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
                var dt = ExecuteDBQuery(st, par, transaction);
                if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                {
                    int modificationNodeId = Convert.ToInt32(dt.Rows[0][0]);
                    int modificationNodeType = Locator.Resolve<StructureRepository>().GetNodeTypeId(modificationNodeId, transaction);
                    int cModificationNodeType = Locator.Resolve<StructureRepository>().GetNodeTypeId(modificationNodeId, transaction);
                    // Same node type test as the luminaire variant before DeleteModification is
                    // called.
                    if (modificationNodeType == (int)StructureEnums.NodeType.Modification || cModificationNodeType == (int)StructureEnums.NodeType.AccessoryCombination)
                    {
                        DeleteModification(modificationNodeId, transaction);
                    }
                }
            }

            st = "DELETE FROM LampAccessoryModifications WHERE LampNodeId =[LampNodeId:] AND AccessoryCombinationId=[AccessoryCombinationId:]";
            ExecuteDBNonQuery(st, par, transaction);

            if (deleteCombination)
            {
                DeleteAccessoryCombination(combiId, transaction);
            }
        }

        /// <summary>
        /// Deletes the member rows and the hash row of a combination. After this,
        /// SaveAccessoryCombination with the same members creates a new id. Link rows that still
        /// point to the old id are not touched.
        /// </summary>
        public void DeleteAccessoryCombination(int combiId, bool transaction)
        {
            OleDatabaseCommandParameterCollection par = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("AccessoryCombinationId", OleDbType.Integer, combiId)
            };
            string st = "DELETE FROM AccessoryCombinations WHERE ID =[AccessoryCombinationId:]";
            ExecuteDBNonQuery(st, par, transaction);
            st = "DELETE FROM AccessoryCombinationData WHERE ID =[AccessoryCombinationId:]";
            ExecuteDBNonQuery(st, par, transaction);
        }

        /// <summary>
        /// Returns luminaire articles that have at least one accessory link, with internal
        /// identifier, name, number and status for language 0. Rows whose status contains every bit
        /// of articleStatus are removed.
        /// </summary>
        public DataTable GetLuminaireWithAccessoryTableWithoutStatusOrderBy(StructureEnums.ArticleStatus articleStatus, string orderByField, bool transaction)
        {
            // DISTINCT keeps one row per article even when it has several accessory links. The
            // inner joins drop articles without a name, a number, an Article link or a status row.
            var statement = @"
                SELECT articleNode.ID AS ArticleNodeID, idf.InternalIdentifier, 
                    name.Content, num.Content as ArticleNumber,
                    ast.ArticleStatusID

                FROM (((((
                    SELECT DISTINCT Node.ID
                    FROM Node
                    INNER JOIN ArticleAccessoryModifications as lam ON lam.ArticleNodeId = node.ID
                    WHERE NodeTypeID = 0 AND NodeSubTypeID = 0
                ) as articleNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 0 
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = articleNode.ID)

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = articleNode.ID)

                INNER JOIN (
                    SELECT link.ParentID as id, p.InternalIdentifier
                    FROM Link
                    INNER JOIN Article as p ON
                        p.ID = link.ChildID
                    WHERE link.ChildTableNameID=0) as idf on
                    idf.id = articleNode.id
                )

                INNER JOIN _ArticleStatus as ast on
                    ast.ArticleID = articleNode.ID)
    
                ORDER BY idf.InternalIdentifier;";

            // The query has no parameters, so only the transaction flag is passed.
            var table = ExecuteDBQuery(statement, transaction: transaction);

            // Loops backwards so that RemoveAt does not shift rows that are still to be checked.
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                // Column 4 is ArticleStatusID. Example with articleStatus 4: status 6 gives 6 & 4
                // = 4 and is removed, while status 3 gives 0 and is kept. Rows with a null status
                // are kept. An articleStatus of 0 removes every non-null row.
                if (table.Rows[i][4] != DBNull.Value &&
                    (Convert.ToInt32(table.Rows[i][4]) & (int)articleStatus) == (int)articleStatus)
                {
                    table.Rows.RemoveAt(i);
                }
            }

            return table;
        }

        /// <summary>
        /// Returns lamps (fixed node type and sub type) that have lamp data and at least one lamp
        /// accessory link, leaving out lamps whose IsAbsolutePhotometry is 1. Name and number come
        /// from language 0.
        /// </summary>
        public DataTable GetLampWithAccessoryTableWithoutStatus()
        {
            // A null IsAbsolutePhotometry counts as not absolute. The number is a left join and
            // can be null. InternalIdentifier repeats the name so the table has the same column as
            // the luminaire list.
            string statement = @"
                SELECT lampNode.ID AS LampNodeID, 
                    name.Content as LampName, num.Content as LampNumber,
                    name.Content as InternalIdentifier
                FROM (((
                    SELECT DISTINCT Node.ID
                    FROM (((Node
    
                    INNER JOIN Link on link.ParentID = node.ID)
                    INNER JOIN TableName as tbl on link.ChildTableNameID = tbl.ID)
                    INNER JOIN LampData as ld on ld.ID = link.ChildID)
                    INNER JOIN LampAccessoryModifications as lam ON lam.LampNodeId = node.ID
                    WHERE node.NodeTypeID = 1 
                      AND node.NodeSubTypeID = 2
                      AND tbl.ID = 12
                      AND (ld.IsAbsolutePhotometry is null or ld.IsAbsolutePhotometry <> 1)
                ) as lampNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 0 
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = lampNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = lampNode.ID);";

            // Always runs with transaction false, since this method takes no transaction flag.
            var table = ExecuteDBQuery(statement, transaction: false);
            return table;
        }

        /// <summary>
        /// Returns accessories of sub type 0 that are marked Deleted, with their name for the given
        /// language and a Used count, keeping only the rows that GetAccessoryListBySubType would
        /// drop.
        /// </summary>
        public DataTable GetDeletedAccessoriesList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection parameter = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeType.Accessory),
                new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, 0),
                new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID),
                new OleDatabaseCommandParameter("LDIType", OleDbType.Integer, 0)
            };

            // Used counts the NodeLink rows that have the node as child. The right join keeps
            // nodes without any such link, which then count 0. The filters are in HAVING, so they
            // apply after grouping.
            var tab1 = ExecuteDBQuery(
                @"SELECT Node.ID, Left(LanguageDependentInfo.Content,65000) AS Name, Count(NodeLink.ChildID) AS Used
            FROM NodeLink RIGHT JOIN (Node INNER JOIN (LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID) ON Node.ID = LanguageDependentInfoLink.ParentID) ON NodeLink.ChildID = Node.ID
            GROUP BY Node.ID, Left(LanguageDependentInfo.Content,65000), Node.NodeTypeID, Node.NodeSubTypeID, LanguageDependentInfo.LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.LanguageDependentInfoTypeID
            HAVING Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDIType:]", parameter, transaction);

            // Same Deleted status lookup as in GetAccessoryListBySubType, with the status compared
            // as text.
            var par1 = new OleDatabaseCommandParameterCollection()
            {
                new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)StructureEnums.InformationType.StockNoteStatus),
                new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)StructureEnums.NodeStockNoteStatusType.Deleted))
            };

            var tab2 = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", par1, transaction);

            // Here the filter is reversed: rows without a Deleted match are collected and removed,
            // so only deleted accessories remain.
            var diffRows = new List<DataRow>();
            foreach (DataRow rowAccessories in tab1.Rows)
            {
                bool isDeleted = false;
                foreach (DataRow rowStatus in tab2.Rows)
                {
                    if (Convert.ToInt32(rowAccessories["ID"]) == Convert.ToInt32(rowStatus["ID"]))
                    {
                        isDeleted = true;
                        break;
                    }
                }
                if (!isDeleted)
                {
                    diffRows.Add(rowAccessories);
                }
            }
            // Removal happens after the scan, for the same enumeration reason as in
            // GetAccessoryListBySubType.
            foreach (DataRow row in diffRows)
            {
                tab1.Rows.Remove(row);
            }

            return tab1;
        }

        #endregion

    }
}
