/*
 * Holds one search-table row for an article node, language and product part: a category (an enum
 * value, or a free string that takes its place when non-empty) and a value kept in one of three
 * typed slots (string, double or int), plus a parent id. Constructors chain down to one of the two
 * four-argument base constructors, which fix the article node id, language, part and category. The
 * row can be written out as a comma-joined text line, as eight typed OLE DB command parameters or
 * as a readable debug string, and it compares field by field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Dial.Data.OleDatabases;
using System.Data.OleDb;

[assembly: InternalsVisibleTo("PhotometrySuite.BusinessLogic, PublicKey=002400000480000094000000060200000024000052534131000400000100010077683ebca3ac17f9d9a305d3857e4824bc05c06cc767a52e6840646b16d723bbd718da8595fa242c1b2b88e1219a78e36dc48c5a96bb279e16d90cf0a2d13ef018ad2d417c651c03b0d4f2fa742b600214ded5286d0ab9bec4df50e4ec76cf9cceda27c88ef312870955df76301fd481f89edad1c238dad2e3c22c1862f04992")]

namespace SearchTableWorks
    {
    public class SearchTableEntry : IEquatable<SearchTableEntry>
        {

        #region variable declarations

        /// <summary>
        /// Readonly, so the article node id is fixed once the base constructors assign it.
        /// </summary>
        private readonly int m_ArticleNodeId;
        /// <summary>
        /// Three value slots: the Value setter fills the one that matches the runtime type, and the
        /// Value getter reads them in the order string, double, int.
        /// </summary>
        private int? m_IdValue;
        private double? m_NumericValue;
        private string m_Value;


        #endregion // variable declarations

        #region ctor

        /// <summary>
        /// Fills all three slots directly, so more than one may hold a value; Value then returns
        /// the string if it is non-empty, else the double, else the int.
        /// </summary>
        public SearchTableEntry(int id,
                                int langId,
                                SearchTableWorksEnums.ProductParts part,
                                SearchTableWorksEnums.SearchCategories cat,
                                string value, double? numValue,
                                int? idValue)
            : this(id, langId, part, cat)
            {
            m_Value = value;
            m_NumericValue = numValue;
            m_IdValue = idValue;
            }

        /// <summary>
        /// Chains through the string constructor, which sets ParentId to lampId and leaves the
        /// double and int slots null; this body then fills them with selConAdress and lampCatID.
        /// </summary>
        public SearchTableEntry(int articleNodeId,
                                int languageId,
                                SearchTableWorksEnums.ProductParts productPart,
                                SearchTableWorksEnums.SearchCategories searchCategory,
                                string value, double? selConAdress, int? lampCatID,
                                int lampId)
            : this(articleNodeId, languageId, productPart, searchCategory, value, lampId)
            {
            m_NumericValue = selConAdress;
            m_IdValue = lampCatID;
            }


        /// <summary>
        /// The string, double? and int? overloads each pass nulls for the other two slots, so
        /// exactly one slot is filled, or none when the argument is null.
        /// </summary>
        public SearchTableEntry(int articleNodeId,
                                int languageId,
                                SearchTableWorksEnums.ProductParts productPart,
                                SearchTableWorksEnums.SearchCategories searchCategory,
                                string value,
                                int lampId)
            : this(articleNodeId, languageId, productPart, searchCategory, value, null, null)
            {
            ParentId = lampId;
            }


        public SearchTableEntry(int articleNodeId,
                                int languageId,
                                SearchTableWorksEnums.ProductParts productPart,
                                SearchTableWorksEnums.SearchCategories searchCategory,
                                double? value,
                                int lampId)
            : this(articleNodeId, languageId, productPart, searchCategory, null, value, null)
            {
            ParentId = lampId;
            }


        public SearchTableEntry(int articleNodeId,
                                int languageId,
                                SearchTableWorksEnums.ProductParts productPart,
                                SearchTableWorksEnums.SearchCategories searchCategory,
                                int? value,
                                int lampId)
            : this(articleNodeId, languageId, productPart, searchCategory, null, null, value)
            {
            ParentId = lampId;
            }


        /// <summary>
        /// Routes through the Value setter, so the runtime type of value picks the slot, and any
        /// type other than string, int or double throws NotSupportedException.
        /// </summary>
        public SearchTableEntry(int articleNodeId,
                                int languageId,
                                SearchTableWorksEnums.ProductParts productPart,
                                SearchTableWorksEnums.SearchCategories searchCategory,
                                object value,
                                int lampId)
            : this(articleNodeId, languageId, productPart, searchCategory)
            {
            ParentId = lampId;
            Value = value;
            }

        /// <summary>
        /// Same as the object overload, but takes the category as free text, so Category keeps its
        /// default and CategoryString is used wherever the category is written out.
        /// </summary>
        public SearchTableEntry(int id,
                                int langId,
                                SearchTableWorksEnums.ProductParts part,
                                string catString,
                                object value,
                                int parentId)
            : this(id, langId, part, catString)
            {
            ParentId = parentId;
            Value = value;
            }

        public SearchTableEntry(int id,
                                int langId,
                                SearchTableWorksEnums.ProductParts part,
                                SearchTableWorksEnums.SearchCategories cat)
            {
            m_ArticleNodeId = id;
            LangId = langId;
            Part = part;
            Category = cat;
            }

        public SearchTableEntry(int id,
                                int langId,
                                SearchTableWorksEnums.ProductParts part,
                                string catString)
            {
            m_ArticleNodeId = id;
            LangId = langId;
            Part = part;
            CategoryString = catString;
            }

        /// <summary>
        /// Uses -1 for the ids, None for the part and category, and all-null slots, so a new
        /// instance reports IsNullOrEmpty as true.
        /// </summary>
        public SearchTableEntry()
            : this(-1, -1, SearchTableWorksEnums.ProductParts.None, SearchTableWorksEnums.SearchCategories.None, null, null, null)
            {
            }

        #endregion // ctor

        #region public properties
        public SearchTableWorksEnums.SearchCategories Category { get; set; }

        public string CategoryString { get; set; }

        public bool IsNullOrEmpty
            {
            get
                {
                // An empty string counts as no value, just like null.
                return (!m_IdValue.HasValue && !m_NumericValue.HasValue && string.IsNullOrEmpty(m_Value));
                }
            }

        public SearchTableWorksEnums.ProductParts Part { get; set; }

        public object Value
            {
            get
                {
                // An empty string is skipped here, so for an entry with m_Value "" and
                // m_NumericValue 2.5 the getter returns 2.5.
                if (!string.IsNullOrEmpty(m_Value))
                    return m_Value;
                if(m_NumericValue.HasValue)
                    return m_NumericValue;
                return m_IdValue;
                }
            set
                {
                // Assigning null changes nothing; it does not clear any slot.
                if (value != null)
                    {
                    Type t = value.GetType();
                    // The check is on the exact type: a boxed 5 goes to m_IdValue and 5.0 goes to
                    // m_NumericValue, while a long, float or decimal throws.
                    if (t == typeof(int))
                        {
                        m_IdValue = (int)value;
                        }
                    else if (t == typeof(string))
                        {
                        m_Value = value.ToString();
                        }
                    else if (t == typeof(double))
                        {
                        m_NumericValue = (double)value;
                        }
                    else
                        {
                        throw new NotSupportedException("The Type of the parameter is not supported.\nPlease make sure that the parameter is of System.String, System.Int32 or System.Double!");
                        }
                    }
                }
            }

        public string ValueAsString
            {
            get
                {
                // Returns an empty string rather than null when no slot holds a value.
                if (Value == null)
                    return string.Empty;
                return Value.ToString();
                }
            }

        public int ParentId { get; set; }

        public int LangId { get; private set; }

        #endregion // public properties

        #region public methods

        public bool Equals(SearchTableEntry other)
            {
            // Compares all nine stored fields, including both category forms and all three slots,
            // so two entries with the same Value but a different slot layout are not equal.
            if (m_ArticleNodeId == other.m_ArticleNodeId &&
                LangId == other.LangId &&
                Part == other.Part &&
                Category == other.Category &&
                CategoryString == other.CategoryString &&
                m_Value == other.m_Value &&
                m_NumericValue == other.m_NumericValue &&
                m_IdValue == other.m_IdValue &&
                ParentId == other.ParentId)
                {
                return true;
                }
            return false;
            }

        public string ToDBInsertString()
            {
            // Eight comma-separated fields in a fixed order; a null slot is written as the literal
            // token DBNULL.
            return string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}",
                             m_ArticleNodeId,
                             LangId,
                             Part,
                             (string.IsNullOrEmpty(CategoryString) ? Category.ToString() : CategoryString),
                             ((m_Value == null) ? "DBNULL" : m_Value),
                             !m_NumericValue.HasValue ? "DBNULL" : m_NumericValue.ToString(),
                             !m_IdValue.HasValue ? "DBNULL" : m_IdValue.ToString(),
                             ParentId);
            }

        /// <summary>
        /// Builds the eight parameters in the same order and with the same category rule as
        /// ToDBInsertString, but null slots become DBNull.Value instead of a text token.
        /// </summary>
        public OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> ToParamCollection()
            {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> paramList = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            paramList.Add(new OleDatabaseCommandParameter("ArtID", OleDbType.Integer, m_ArticleNodeId));
            paramList.Add(new OleDatabaseCommandParameter("LangId", OleDbType.Integer, LangId));
            // Part is passed as the enum object itself, under a VarChar type.
            paramList.Add(new OleDatabaseCommandParameter("ProdPart", OleDbType.VarChar, Part));
            paramList.Add(new OleDatabaseCommandParameter("Cat", OleDbType.VarChar, (string.IsNullOrEmpty(CategoryString) ? Category.ToString() : CategoryString)));
            paramList.Add(new OleDatabaseCommandParameter("Val", OleDbType.VarChar, ((m_Value == null) ? DBNull.Value : (object)m_Value)));
            paramList.Add(new OleDatabaseCommandParameter("NumVal", OleDbType.Double, (m_NumericValue.HasValue ? m_NumericValue : (object)DBNull.Value)));
            paramList.Add(new OleDatabaseCommandParameter("IdVal", OleDbType.Integer, (m_IdValue.HasValue ? (object)m_IdValue : DBNull.Value)));
            paramList.Add(new OleDatabaseCommandParameter("Parent", OleDbType.Integer, ParentId));

            return paramList;
            }
            
        public override string ToString()
            {
            StringBuilder sb = new StringBuilder();

            sb.Append("id: ");
            sb.Append(m_ArticleNodeId);

            sb.Append(" langid: ");
            sb.Append(LangId);

            sb.Append(" part: ");
            sb.Append(Part);

            sb.Append(" cat: ");
            sb.Append((string.IsNullOrEmpty(CategoryString) ? Category.ToString() : CategoryString));

            sb.Append(" val: ");
            // Null slots append nothing, so they show as an empty text after their label.
            sb.Append(m_Value);

            sb.Append(" numval: ");
            sb.Append(m_NumericValue);

            sb.Append(" idval: ");
            sb.Append(m_IdValue);

            sb.Append(" parentid: ");
            sb.Append(ParentId);

            return sb.ToString();
            }
        #endregion // public methods
        }
    }
