/*
 * Keeps a DataTable of search rows for one language id, plus a Hashtable keyed by the text of each
 * row's cells. Add uses that key set to turn away duplicate rows, and Contains, Remove and Equals
 * use it for lookups. Queries turn a product part, a category and an optional typed value into a
 * DataTable filter and sort expression through CreateSearchSortString, then run the built-in
 * Select. Results come back as distinct article node ids, SearchTableEntry objects, a copied
 * table, or a pivot table with one row per article. The key set is touched only by the
 * constructors, Add, Clear, Remove and Contains, so rows put in through Rows.Add are absent from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using System.Collections;
using System.Data.OleDb;
using System.Text;
using System.Globalization;


namespace SearchTableWorks
	{
	/// <summary>
	/// A DataTable that records which row contents it already holds, so that rows coming through
	/// Add are stored at most once per distinct set of cells.
	/// </summary>
	public class SearchDataTable : DataTable, IEquatable<SearchDataTable>
		{
        /// <summary>
        /// Language id stamped on every SearchTableEntry built here and carried into copies made
        /// through CreateInstance.
        /// </summary>
        private readonly int m_LanguageId;
        /// <summary>
        /// Maps the RowKey string of each added row to its cell array; Hashtable.Add throws on a
        /// repeated key, which is how Add detects a duplicate.
        /// </summary>
        private readonly Hashtable m_Hashes;

		public int LanguageId
			{
            get { return m_LanguageId; }
			}

        public SearchDataTable(int languageId)
            {
            m_LanguageId = languageId;
            m_Hashes = new Hashtable();
            }

        /// <summary>
        /// Copies only column names and types from table, then sends each row through Add, so rows
        /// repeated in the source are kept once.
        /// </summary>
        public SearchDataTable(int languageId, DataTable table)
            :this(languageId)
            {
            foreach (DataColumn column in table.Columns)
                Columns.Add(column.ColumnName, column.DataType);
            foreach (DataRow row in table.Rows)
                Add(row);
            }

        // Clone makes its copy through this, since the table has no parameterless constructor.
        protected override DataTable CreateInstance()
            {
            // The new instance starts with an empty key set of its own.
            return new SearchDataTable(m_LanguageId);
            }

		public bool Add(DataRow row)
			{
            return Add(row.ItemArray);
			}

		/// <summary>
		/// The key is registered before the row is added: a repeated key throws from Hashtable.Add,
		/// the catch turns that into false, and the row never reaches Rows. A null array also
		/// returns false.
		/// </summary>
		public bool Add(object[] cells)
			{
            try
                {
                if (cells != null)
                    {
                    m_Hashes.Add(RowKey(cells), cells);
                    Rows.Add(cells);
                    return true;
                    }
	            }
            catch
                {
                }
            return false;
			}

		/// <summary>
		/// Returns true only when every row was added; an empty sequence counts 0 of 0 and so gives
		/// true. A false result does not undo the rows that did go in.
		/// </summary>
		public bool AddRange(IEnumerable<DataRow> rows)
			{
            int total = 0;
            int i = 0;
            foreach (DataRow row in rows)
                {
                total++;
                if (Add(row.ItemArray))
                    i++;
                }
            if (i == total) return true;
            return false;
            }

        /// <summary>
        /// Same counting as the DataRow overload, with each array passed straight to Add; a null
        /// array counts as a failed item.
        /// </summary>
        public bool AddRange(IEnumerable<object[]> itemArrays)
            {
            int total = 0;
            int i = 0;
            foreach (object[] itms in itemArrays)
                {
                total++;
                if (Add(itms))
                    i++;
                }
            if (i == total)
                return true;
            return false;
            }

        /// <summary>
        /// Same counting again, over the rows of another table; that table is not changed.
        /// </summary>
        public bool AddRange(DataTable table)
            {
            int total = 0;
            int i = 0;
            foreach (DataRow row in table.Rows)
                {
                total++;
                if (Add(row.ItemArray))
                    i++;
                }
            if (i == total)
                return true;
            return false;
            }

        /// <summary>
        /// This hides DataTable.Clear with new instead of overriding it, so a call through a
        /// DataTable-typed reference runs only the base method and the key set keeps its entries.
        /// </summary>
        public new void Clear()
            {
            base.Clear();
            m_Hashes.Clear();
            }
		
		/// <summary>
		/// Matches by content, not by reference: the key comes from row's cells, and the scan
		/// removes the first row here whose cells give the same key, stopping right after that
		/// change to the collection. The result tells whether the key was known.
		/// </summary>
		public bool Remove(DataRow row)
			{
            string key = RowKey(row.ItemArray);
            if (m_Hashes.ContainsKey(key))
                {
                m_Hashes.Remove(key);
                foreach (DataRow r in Rows)
                    {
                    if (RowKey(r.ItemArray) == key)
                        {
                        Rows.Remove(r);
                        break;
                        }
                    }
                return true;
                }
            return false;
			}

		public bool Contains(DataRow row)
			{
            return m_Hashes.ContainsKey(RowKey(row.ItemArray));
			}

        /// <summary>
        /// Appends the invariant-culture text of each cell followed by the separator U+001F, so
        /// ["ab","c"] and ["a","bc"] give different keys. Null and DBNull both become an empty
        /// string and so give the same key, and 1.5 is written as "1.5" under any current culture.
        /// </summary>
        private static string RowKey(object[] cells)
            {
            StringBuilder sb = new StringBuilder();
            foreach (object cell in cells)
                {
                sb.Append(Convert.ToString(cell, CultureInfo.InvariantCulture));
                sb.Append('\u001F');
                }
            return sb.ToString();
            }

		/// <summary>
		/// Equal when the language ids match and each row here is in other's key set. The check
		/// runs one way only, so rows present only in other are not looked at.
		/// </summary>
		public bool Equals(SearchDataTable other)
			{
            if (m_LanguageId != other.m_LanguageId) return false;
            foreach (DataRow row in Rows)
                {
                if (!other.Contains(row)) return false;
                }
            return true;
			}

		/// <summary>
		/// Builds an empty table with this table's columns, then copies in the cells of each row
		/// that DataTable.Select returns for the generated filter and sort. An error in the filter
		/// propagates as an exception; otherwise the result is Success.
		/// </summary>
		public SearchTableWorksEnums.QueryResult Select(SearchTableWorksEnums.ProductParts part,
                                                        SearchTableWorksEnums.SearchCategories cat,
                                                        object value,
                                                        out DataTable table)
			{
            table = new DataTable();
            foreach (DataColumn column in Columns)
                table.Columns.Add(column.ColumnName, column.DataType);

            string searchString;
            string sortString;
            CreateSearchSortString(part,
                                   cat,
                                   value,
                                   out searchString,
                                   out sortString);
            // Rows are copied by ItemArray, so the result holds new rows and not rows belonging to
            // this table.
            foreach (DataRow r in Select(searchString, sortString))
                table.Rows.Add(r.ItemArray);

            return SearchTableWorksEnums.QueryResult.Success;
            }

		/// <summary>
		/// With no value, the filter tests only ProductPart and Category and the sort string is
		/// empty, so rows come in DataTable.Select's default order.
		/// </summary>
		public SearchTableWorksEnums.QueryResult Select(SearchTableWorksEnums.ProductParts part,
                                                        SearchTableWorksEnums.SearchCategories cat,
                                                        out DataTable table)
			{
			SearchTableWorksEnums.QueryResult qr = Select(part, cat, null, out table);
			return qr;
			}

		/// <summary>
		/// Sorts in place by the string form of the column's values; an unknown column name does
		/// nothing. Because comparison is textual, "10" sorts before "9".
		/// </summary>
		public void Sort(string column)
			{
			if (Columns.Contains(column))
                InnerSort(0, Rows.Count - 1, column);
			}

        /// <summary>
        /// Recursive quicksort over the inclusive range left..right; a range of one row or none
        /// ends the recursion.
        /// </summary>
        private void InnerSort(int left, int right, string column)
            {
            if (left < right)
                {
                int div = Divide(left, right, column);
                InnerSort(left, div - 1, column);
                InnerSort(div + 1, right, column);
                }
            }

        /// <summary>
        /// Takes the last row of the range as the pivot. indexLeft moves right past values not
        /// above it, indexRight moves left past values not below it, and the pair is swapped when
        /// the two have not crossed. At the end the pivot is swapped into indexLeft if that row
        /// sorts after it. For b, a in rows 0 and 1, the pivot is a, the loop does not run, b
        /// compares above a, so the rows swap and 0 is returned.
        /// </summary>
        private int Divide(int left, int right, string column)
            {
            int indexLeft = left;
            int indexRight = right - 1;

            int start = right;
            // string.Compare with two arguments follows the current culture's rules, so the
            // resulting order can differ between cultures.
            string mid = Rows[start][column].ToString();

            while (indexLeft < indexRight)
                {
                while ((string.Compare(Rows[indexLeft][column].ToString(), mid) <= 0)
                        && (indexLeft < right))
                    indexLeft++;

                while ((string.Compare(Rows[indexRight][column].ToString(), mid) >= 0)
                        && (indexRight > left))
                    indexRight--;

                if (indexLeft < indexRight)
                    Swap(indexLeft, indexRight);
                }

            if (string.Compare(Rows[indexLeft][column].ToString(), mid) > 0)
                Swap(indexLeft, start);

            return indexLeft;
            }

        /// <summary>
        /// Exchanges cell contents, not DataRow objects, using a detached row from NewRow as
        /// temporary storage. Keys follow the cells, so the set of keys does not change.
        /// </summary>
        private void Swap(int i, int j)
            {
            DataRow dr = NewRow();
            dr.ItemArray = Rows[i].ItemArray;
            Rows[i].ItemArray = Rows[j].ItemArray;
            Rows[j].ItemArray = dr.ItemArray;
            }

        /// <summary>
        /// Builds a DataColumn expression such as ProductPart = 'Article' AND Category = 'Name' AND
        /// Value = 'O''Brien', with the enum names written as text, plus an ascending sort on the
        /// column the value was matched against. Three value types add a condition: a double tests
        /// NumericValue using round-trip invariant formatting with '.' as the separator, a string
        /// tests Value with single quotes doubled, and an int tests IdValue. A null value leaves
        /// the sort empty.
        /// </summary>
        private static void CreateSearchSortString(SearchTableWorksEnums.ProductParts part,
                                                   SearchTableWorksEnums.SearchCategories cat,
                                                   object value,
                                                   out string searchString,
                                                   out string sortString)
            {
            string colType = "";
            StringBuilder sb = new StringBuilder();
            sb.Append("ProductPart = '");
            sb.Append(part);
            sb.Append("' ");
            sb.Append("AND ");
            sb.Append("Category = '");
            sb.Append(cat);
            sb.Append("' ");
            if (value != null) sb.Append("AND ");
            // Chooses by the runtime type name, so a boxed double, string or int selects its own
            // column.
            switch (value == null ? "" : value.GetType().ToString())
                {
                case "System.Double":
                    sb.Append("NumericValue = "); 
                    sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
                    colType = "NumericValue ASC";
                    break;
                case "System.String":
                    sb.Append("Value = '");
                    sb.Append(value.ToString().Replace("'", "''"));
                    sb.Append("'");
                    colType = "Value ASC";
                    break;
                case "System.Int32":
                    sb.Append("IdValue = ");
                    sb.Append(value);
                    colType = "IdValue ASC";
                    break;
                }
            searchString = sb.ToString();
            sortString = colType;
            }

    	/// <summary>
    	/// A null value returns every distinct id in the table and ignores part and cat. Otherwise
    	/// ids follow the sort order of the matched value column, each kept once at its first
    	/// appearance. Any exception, such as a bad filter or an ArticleNodeId that is not an int,
    	/// gives Error and leaves the ids gathered so far in articleIds.
    	/// </summary>
    	public SearchTableWorksEnums.QueryResult GetArticleNodeIdList(SearchTableWorksEnums.ProductParts part,
                                                                       SearchTableWorksEnums.SearchCategories cat, 
                                                                       object value, 
                                                                       out List<int> articleIds)
            {
            if (value == null)
                return GetArticleNodeIdList(out articleIds);

            articleIds = new List<int>();
            try
                {
                string searchString;
                string sortString;
                CreateSearchSortString(part,
                                       cat, 
                                       value, 
                                       out searchString, 
                                       out sortString);
                foreach (DataRow row in Select(searchString, sortString))
                    {
                    int id = (int)row["ArticleNodeId"];
                    if (!articleIds.Contains(id))
                        articleIds.Add(id);
                    }

                return SearchTableWorksEnums.QueryResult.Success;
                }
            catch
                {
                return SearchTableWorksEnums.QueryResult.Error;
                }
            }

		/// <summary>
		/// Collects each distinct ArticleNodeId in table order; the list is searched once per row
		/// to skip ids already seen.
		/// </summary>
		public SearchTableWorksEnums.QueryResult GetArticleNodeIdList(out List<int> articleIds)
			{
            articleIds = new List<int>();
            try
                {
                foreach (DataRow row in Rows)
                    {
                    int id = (int)row["ArticleNodeId"];
                    if (!articleIds.Contains(id))
                        articleIds.Add(id);
                    }

                return SearchTableWorksEnums.QueryResult.Success;
                }
            catch
                {
                return SearchTableWorksEnums.QueryResult.Error;
		        }
			}

		/// <summary>
		/// Selects the rows for the given ids with an IN filter (ids [3, 7] give ArticleNodeId IN (
		/// 3, 7 )) and turns each row into a SearchTableEntry. The first row whose part or category
		/// text is not recognised ends the call with Error and keeps the entries built so far. A
		/// null id list throws inside the try and gives Error with entries null.
		/// </summary>
		public SearchTableWorksEnums.QueryResult GetSearchTableEntries(IList<int> articleIds, out List<SearchTableEntry> entries)
            {
            SearchTableWorksEnums.QueryResult qr = SearchTableWorksEnums.QueryResult.Unknown;
            entries = null;

            try
                {
                // An empty id list has nothing to put in IN ( ), so it selects no row.
                StringBuilder filter = new StringBuilder(articleIds.Count == 0 ? "false" : "ArticleNodeId IN ( ");
                int ii = articleIds.Count;
                for (int j = 0; j < ii; j++)
                    {
                    filter.Append(articleIds[j]);
                    if (j < ii - 1)
                        filter.Append(", ");
                    else
                        filter.Append(" )");
                    }
                DataRow[] af = Select(filter.ToString());

                entries = new List<SearchTableEntry>(af.Length);

                foreach (DataRow row in af)
                    {
                    int id = (int)row["ArticleNodeId"];
                    SearchTableWorksEnums.ProductParts part;
                    SearchTableWorksEnums.SearchCategories cat;

                    if(GetPartCategoryFromRow(row, out part, out cat))
                        {
                        object value;
                        int itemID = (int)row["Id"];
                        // DBNull.ToString() is empty, so a missing Value falls through to
                        // NumericValue and then to Id; GetArticleInfoTable picks the value in the
                        // same order.
                        if (!string.IsNullOrEmpty(row["Value"].ToString()))
                            value = row["Value"].ToString();
                        else if (row["NumericValue"] != null && row["NumericValue"] != DBNull.Value)
                            value = (double)row["NumericValue"];
                        else
                            value = (int)row["Id"];

                        // The row's Id is passed as the item id and, when neither Value nor
                        // NumericValue is set, also as the value.
                        entries.Add(new SearchTableEntry(id, m_LanguageId, part, cat, value, itemID));
                        }
                    else
                        {
                        return SearchTableWorksEnums.QueryResult.Error;
                        }
                    }
                
                qr = SearchTableWorksEnums.QueryResult.Success;
                }
            catch
                {
                qr = SearchTableWorksEnums.QueryResult.Error;
                }
            return qr;
            }

		/// <summary>
		/// Uses the same id filter as the entry overload, but returns the matching rows in a copy
		/// of this table.
		/// </summary>
		public SearchTableWorksEnums.QueryResult GetSearchTableEntries(IList<int> articleIds, out DataTable table)
            {
            SearchTableWorksEnums.QueryResult qr = SearchTableWorksEnums.QueryResult.Unknown;
            table = null;

            try
                {
                // An empty id list has nothing to put in IN ( ), so it selects no row.
                StringBuilder filter = new StringBuilder(articleIds.Count == 0 ? "false" : "ArticleNodeId IN ( ");
                int ii = articleIds.Count;
                for (int j = 0; j < ii; j++)
                    {
                    filter.Append(articleIds[j]);
                    if (j < ii - 1)
                        filter.Append(", ");
                    else
                        filter.Append(" )");
                    }
                DataRow[] af = Select(filter.ToString());

                // Clone builds the copy through CreateInstance, so it is a SearchDataTable with
                // this language id and these columns. The rows added below go through Rows.Add,
                // not Add, so the copy's key set stays empty.
                table = Clone();
                foreach (DataRow x in af)
                    {
                    table.Rows.Add(x.ItemArray);
                    }

                qr = SearchTableWorksEnums.QueryResult.Success;
                }
            catch
                {
                qr = SearchTableWorksEnums.QueryResult.Error;
                }
            return qr;
            }

        /// <summary>
        /// Maps the stored ProductPart and Category text, lower-cased, to enum members. The text
        /// "none" maps to None and counts as success; any other unknown text also gives None but
        /// makes the result false. Both switches run even when the first text is unknown.
        /// </summary>
        static private bool GetPartCategoryFromRow(DataRow row, out SearchTableWorksEnums.ProductParts part, out SearchTableWorksEnums.SearchCategories cat)
            {
            bool success = false;

            part = SearchTableWorksEnums.ProductParts.None;
            cat = SearchTableWorksEnums.SearchCategories.None;

            try
                {
                success = true;
                switch (row["ProductPart"].ToString().ToLower())
                    {
                    case "article":
                        part = SearchTableWorksEnums.ProductParts.Article;
                        break;
                    case "luminairecase":
                        part = SearchTableWorksEnums.ProductParts.LuminaireCase;
                        break;
                    case "leo":
                        part = SearchTableWorksEnums.ProductParts.Leo;
                        break;
                    case "equipment":
                        part = SearchTableWorksEnums.ProductParts.Equipment;
                        break;
                    case "lamp":
                        part = SearchTableWorksEnums.ProductParts.Lamp;
                        break;
                    case "group1":
                        part = SearchTableWorksEnums.ProductParts.Group1;
                        break;
                    case "group2":
                        part = SearchTableWorksEnums.ProductParts.Group2;
                        break;
                    case "group3":
                        part = SearchTableWorksEnums.ProductParts.Group3;
                        break;
                    case "group4":
                        part = SearchTableWorksEnums.ProductParts.Group4;
                        break;
                    case "group5":
                        part = SearchTableWorksEnums.ProductParts.Group5;
                        break;
                    case "group6":
                        part = SearchTableWorksEnums.ProductParts.Group6;
                        break;
                    case "group7":
                        part = SearchTableWorksEnums.ProductParts.Group7;
                        break;
                    case "group8":
                        part = SearchTableWorksEnums.ProductParts.Group8;
                        break;
                    case "group9":
                        part = SearchTableWorksEnums.ProductParts.Group9;
                        break;
                    case "group10":
                        part = SearchTableWorksEnums.ProductParts.Group10;
                        break;
                    case "none":
                        part = SearchTableWorksEnums.ProductParts.None;
                        break;
                    default:
                        part = SearchTableWorksEnums.ProductParts.None;
                        success = false;
                        break;
                    }
                switch (row["Category"].ToString().ToLower())
                    {
                    case "id":
                        cat = SearchTableWorksEnums.SearchCategories.Id;
                        break;
                    case "name":
                        cat = SearchTableWorksEnums.SearchCategories.Name;
                        break;
                    case "number":
                        cat = SearchTableWorksEnums.SearchCategories.Number;
                        break;
                    case "picture":
                        cat = SearchTableWorksEnums.SearchCategories.Picture;
                        break;
                    case "descriptiontext":
                        cat = SearchTableWorksEnums.SearchCategories.DescriptionText;
                        break;
                    case "tendertext":
                        cat = SearchTableWorksEnums.SearchCategories.TenderText;
                        break;
                    case "flux":
                        cat = SearchTableWorksEnums.SearchCategories.Flux;
                        break;
                    case "power":
                        cat = SearchTableWorksEnums.SearchCategories.Power;
                        break;
                    case "nrlamps":
                        cat = SearchTableWorksEnums.SearchCategories.NrLamps;
                        break;
                    case "dcmountingplace":
                        cat = SearchTableWorksEnums.SearchCategories.DCMountingPlace;
                        break;
                    case "dcmountingtype":
                        cat = SearchTableWorksEnums.SearchCategories.DCMountingType;
                        break;
                    case "dcadjustability":
                        cat = SearchTableWorksEnums.SearchCategories.DCAdjustability;
                        break;
                    case "dcdesign":
                        cat = SearchTableWorksEnums.SearchCategories.DCDesign;
                        break;
                    case "dcprotection":
                        cat = SearchTableWorksEnums.SearchCategories.DCProtection;
                        break;
                    case "dcmaxdimension":
                        cat = SearchTableWorksEnums.SearchCategories.DCMaxDimension;
                        break;
                    case "dclamptype":
                        cat = SearchTableWorksEnums.SearchCategories.DCLampType;
                        break;
                    case "dccontrolable":
                        cat = SearchTableWorksEnums.SearchCategories.DCControlable;
                        break;
                    case "ilcos":
                        cat = SearchTableWorksEnums.SearchCategories.ILCOS;
                        break;
                    case "socket":
                        cat = SearchTableWorksEnums.SearchCategories.Socket;
                        break;
                    case "color":
                        cat = SearchTableWorksEnums.SearchCategories.Color;
                        break;
                    case "colorindex":
                        cat = SearchTableWorksEnums.SearchCategories.ColorIndex;
                        break;
                    case "none":
                        cat = SearchTableWorksEnums.SearchCategories.None;
                        break;
                    default:
                        cat = SearchTableWorksEnums.SearchCategories.None;
                        success = false;
                        break;
                    }
                }
            catch { }

            return success;
            }

		/// <summary>
		/// Pivots the table into one row per article id: an ArticleNodeId column plus one column
		/// per ProductPart_Category pair, such as Lamp_Flux, added the first time that pair
		/// appears. For article 5 with rows (Article, Name, Value X) and (Lamp, Flux, NumericValue
		/// 1200), the result row is 5, X, 1200. A null id list uses every distinct id in the table;
		/// an empty list returns Success with table still null.
		/// </summary>
		public SearchTableWorksEnums.QueryResult GetArticleInfoTable(List<int> articleIds, out DataTable table)
            {
            SearchTableWorksEnums.QueryResult qr = SearchTableWorksEnums.QueryResult.Unknown;

            table = null;

            List<int> ids;
            if (articleIds != null)
                {
                ids = articleIds;
                qr = SearchTableWorksEnums.QueryResult.Success;
                }
            else
                {
                qr = GetArticleNodeIdList(out ids);
                }

            if (qr == SearchTableWorksEnums.QueryResult.Success)
                {
                foreach (int id in ids)
                    {
                    DataRow[] ri = Select("ArticleNodeId = " + id);

                    if (table == null)
                        {
                        table = new DataTable();
                        // A column added by name alone is a string column, so numbers and ids are
                        // held as text in the result.
                        table.Columns.Add("ArticleNodeId");
                        }

                    // An id with no matching rows still adds a row with every cell empty, because
                    // ArticleNodeId is set only inside the loop.
                    DataRow nr = table.NewRow();
                    foreach (DataRow r in ri)
                        {
                        nr["ArticleNodeId"] = r["ArticleNodeId"];
                        StringBuilder sb = new StringBuilder(r["ProductPart"].ToString());
                        sb.Append("_");
                        sb.Append(r["Category"].ToString());
                        if (!table.Columns.Contains(sb.ToString()))
                            {
                            table.Columns.Add(sb.ToString());
                            }

                        // When an article has several rows with the same part and category, each
                        // one overwrites that cell, so the last row selected wins.
                        if (r["Value"] != null && r["Value"].ToString() != "")
                            nr[sb.ToString()] = r["Value"];
                        else if (r["NumericValue"] != null && r["NumericValue"] != DBNull.Value)
                            nr[sb.ToString()] = r["NumericValue"];
                        else
                            nr[sb.ToString()] = r["Id"];
                        }

                    table.Rows.Add(nr);
                    }
                qr = SearchTableWorksEnums.QueryResult.Success;
                }

            return qr;
            }
		}
	}
