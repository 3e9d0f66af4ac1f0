// Part of the stand-in for the maker's Dial.Data.OleDatabases library: the JET (Access) dialect
// the code writes, put into the SQL SQLite reads, and SQLite's results typed as JET gives them.
// Only what SQLite reads otherwise is changed: "[Name:]" placeholders (and names JET takes as
// parameters because no column has them) become positional SQLite parameters, one per distinct
// name as JET binds them; "..." string literals; TOP n; DELETE * / T.* / DISTINCTROW; @@IDENTITY;
// Left(), First(), LCase(), StrComp(); MSysObjects; "Table.Column" in UPDATE ... SET; JET column
// types and ALTER TABLE ... ADD lists; index names, which JET keeps per table (stored as
// "Table.Index").
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Dial.Data.OleDatabases
{
    internal static class JetSql
    {
        private const char LiteralMark = '\u0001';
        private const char ParameterMark = '\u0002';

        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex Delete = new Regex(@"^\s*DELETE\s+(?:DISTINCTROW\s+)?(?:\*|([\w\[\]]+)\.\*)?\s*FROM\s+", RegexOptions.IgnoreCase);
        private static readonly Regex CreateTable = new Regex(@"^(\s*CREATE\s+TABLE\s+\S+\s*\()(.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex AddColumns = new Regex(@"^\s*ALTER\s+TABLE\s+(\S+)\s+ADD\s+(?:COLUMN\s+)?(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Update = new Regex(@"^(\s*UPDATE\s+(\[[^\]]+\]|\w+)\s+SET\s+)(.*?)(\s+WHERE\s+.*)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex CreateIndex = new Regex(@"^\s*CREATE\s+(UNIQUE\s+)?INDEX\s+(\[[^\]]+\]|\w+)\s+ON\s+(\[[^\]]+\]|\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex ColumnDefinition = new Regex(@"^(\s*(?:\[[^\]]+\]|`[^`]+`|\w+)\s+)(\w+(?:\s*\(\s*\d+\s*\))?)(.*)$", RegexOptions.Singleline);

        internal static readonly Regex AlterColumn = new Regex(@"^\s*ALTER\s+TABLE\s+(\[[^\]]+\]|\w+)\s+ALTER\s+COLUMN\s+(\[[^\]]+\]|\w+)\s+(\w+(?:\s*\(\s*\d+\s*\))?)\s*;?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// "ID", "ID:" and "[ID:]" all give "ID".
        /// </summary>
        internal static string PlainName(string name)
        {
            return name.Trim().TrimStart('[').TrimEnd(']').TrimEnd(':');
        }

        /// <summary>
        /// Puts JET SQL into SQLite SQL. Placeholders become @p0, @p1, ... in the order their names
        /// first appear; the names are added to <paramref name="placeholders"/>.
        /// </summary>
        internal static string Translate(string sql, ICollection<string> bareParameters, List<string> placeholders)
        {
            var literals = new List<string>();
            var text = new StringBuilder();
            for (var i = 0; i < sql.Length; i++)
            {
                var c = sql[i];
                if (c == '\'' || c == '"')
                {
                    // JET reads both quotes as string delimiters; SQLite reads "..." as a name.
                    var value = new StringBuilder();
                    var end = i + 1;
                    for (; end < sql.Length; end++)
                    {
                        if (sql[end] == c)
                        {
                            if (end + 1 < sql.Length && sql[end + 1] == c)
                            {
                                value.Append(c);
                                end++;
                                continue;
                            }
                            break;
                        }
                        value.Append(sql[end]);
                    }
                    literals.Add("'" + value.ToString().Replace("'", "''") + "'");
                    text.Append(LiteralMark).Append(literals.Count - 1).Append(LiteralMark);
                    i = end;
                }
                else if (c == '[' && sql.IndexOf(']', i) > i)
                {
                    var end = sql.IndexOf(']', i);
                    var name = sql.Substring(i + 1, end - i - 1);
                    if (name.EndsWith(":") || bareParameters.Contains(name))
                        text.Append(ParameterMark).Append(PlainName(name)).Append(ParameterMark);
                    else
                        text.Append(sql, i, end - i + 1);
                    i = end;
                }
                else
                {
                    text.Append(c);
                }
            }

            var result = text.ToString();
            foreach (var name in bareParameters)
            {
                result = Regex.Replace(result, @"(?<![\w.@\u0002])" + Regex.Escape(name) + @"(?![\w.\u0002])", ParameterMark + name + ParameterMark, RegexOptions.IgnoreCase);
            }

            result = TranslateStatement(result);

            result = Regex.Replace(result, ParameterMark + @"([^\u0002]*)" + ParameterMark, match =>
            {
                var index = placeholders.FindIndex(name => string.Equals(name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    placeholders.Add(match.Groups[1].Value);
                    index = placeholders.Count - 1;
                }
                // The space keeps a following word apart, e.g. "[Category:]ORDER BY".
                return "@p" + index + " ";
            });
            return Regex.Replace(result, LiteralMark + @"(\d+)" + LiteralMark, match => literals[int.Parse(match.Groups[1].Value)]);
        }

        private static string TranslateStatement(string sql)
        {
            sql = Regex.Replace(sql, @"@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            // Only user tables appear here, each with Type 1 and Flags 0; JET's MSysObjects also
            // lists its own system tables and other objects such as queries, each with its own
            // Type and Flags values.
            sql = Regex.Replace(sql, @"\bMSysObjects\b", "(SELECT name AS Name, 1 AS Type, 0 AS Flags FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!') AS MSysObjects", RegexOptions.IgnoreCase);
            // LEFT is a keyword in SQLite, so JET's Left() goes by another name.
            sql = Regex.Replace(sql, @"\bLeft(\s*\()", "JetLeft$1", RegexOptions.IgnoreCase);

            var match = Top.Match(sql);
            if (match.Success)
            {
                // LIMIT stops at exactly n rows, while JET's TOP n also returns every row that
                // ties with the last one on the ORDER BY columns, so JET can give more than n rows
                // where this gives n.
                sql = match.Groups[1].Value + sql.Substring(match.Length).TrimEnd().TrimEnd(';') + " LIMIT " + match.Groups[2].Value;
            }

            match = Delete.Match(sql);
            if (match.Success)
            {
                var rest = sql.Substring(match.Length).TrimEnd().TrimEnd(';');
                var table = match.Groups[1].Value;
                sql = table.Length == 0
                    ? "DELETE FROM " + rest
                    : "DELETE FROM " + table + " WHERE rowid IN (SELECT " + table + ".rowid FROM " + rest + ")";
            }

            // JET names the columns SET assigns with their table; SQLite takes them bare.
            match = Update.Match(sql);
            if (match.Success)
            {
                var setList = Regex.Replace(match.Groups[3].Value, @"(?<![\w\].])\[?" + Regex.Escape(PlainName(match.Groups[2].Value)) + @"\]?\.(?=[\[\w])", string.Empty, RegexOptions.IgnoreCase);
                sql = match.Groups[1].Value + setList + match.Groups[4].Value;
            }

            match = CreateTable.Match(sql);
            if (match.Success)
            {
                sql = match.Groups[1].Value + string.Join(",", match.Groups[2].Value.Split(',').Select(ColumnDefinitionType)) + ")";
            }

            match = AddColumns.Match(sql);
            if (match.Success && !AlterColumn.IsMatch(sql))
            {
                sql = string.Join(";", match.Groups[2].Value.Split(',').Select(column => "ALTER TABLE " + match.Groups[1].Value + " ADD COLUMN " + ColumnDefinitionType(column)));
            }

            match = CreateIndex.Match(sql);
            if (match.Success)
            {
                var table = PlainName(match.Groups[3].Value);
                sql = "CREATE " + match.Groups[1].Value + "INDEX [" + table + "." + PlainName(match.Groups[2].Value) + "] ON [" + table + "]" + sql.Substring(match.Length);
            }
            return sql;
        }

        /// <summary>
        /// JET's Long and Int are SQLite's INTEGER (read back as Int32), Memo is TEXT, Counter an autoincrement key.
        /// </summary>
        internal static string ColumnType(string jetType)
        {
            switch (Regex.Replace(jetType, @"\s*\(.*", string.Empty).ToUpperInvariant())
            {
                case "LONG":
                case "INT":
                    return "INTEGER";
                case "MEMO":
                    return "TEXT";
                case "COUNTER":
                    return "INTEGER PRIMARY KEY AUTOINCREMENT";
                default:
                    return jetType;
            }
        }

        /// <summary>
        /// A column definition with its type put into SQLite's; text compares without case, as in JET.
        /// </summary>
        private static string ColumnDefinitionType(string definition)
        {
            var match = ColumnDefinition.Match(definition);
            if (!match.Success)
                return definition;
            var type = ColumnType(match.Groups[2].Value);
            var upper = type.ToUpperInvariant();
            if (upper.Contains("TEXT") || upper.Contains("CHAR"))
                type += " COLLATE NOCASE";
            return match.Groups[1].Value + type + match.Groups[3].Value;
        }

        /// <summary>
        /// The parameter's value as SQLite stores it: dates as "yyyy-MM-dd HH:mm:ss" (JET keeps
        /// seconds), Yes/No as 1/0, numbers as the OleDbType says.
        /// </summary>
        internal static object ToSqliteValue(OleDatabaseCommandParameter parameter)
        {
            var value = parameter.Value;
            if (value == null || value is DBNull)
                return DBNull.Value;
            switch (parameter.Type)
            {
                case OleDbType.Date:
                case OleDbType.DBDate:
                case OleDbType.DBTimeStamp:
                    return ToSqliteDate(value is DateTime ? (DateTime)value : Convert.ToDateTime(value, CultureInfo.CurrentCulture));
                case OleDbType.Boolean:
                    return Convert.ToBoolean(value) ? 1 : 0;
                case OleDbType.Integer:
                case OleDbType.SmallInt:
                case OleDbType.TinyInt:
                case OleDbType.BigInt:
                    return Convert.ToInt64(value, CultureInfo.CurrentCulture);
                case OleDbType.Double:
                case OleDbType.Single:
                case OleDbType.Decimal:
                case OleDbType.Currency:
                case OleDbType.Numeric:
                    return Convert.ToDouble(value, CultureInfo.CurrentCulture);
                case OleDbType.Char:
                case OleDbType.VarChar:
                case OleDbType.VarWChar:
                case OleDbType.WChar:
                case OleDbType.LongVarChar:
                case OleDbType.LongVarWChar:
                case OleDbType.BSTR:
                    // A text parameter takes an enum by its name, as OleDb converts it.
                    if (value is Enum)
                        return value.ToString();
                    break;
            }
            if (value is DateTime)
                return ToSqliteDate((DateTime)value);
            if (value is bool)
                return (bool)value ? 1 : 0;
            if (value is Enum)
                return Convert.ToInt64(value);
            return value;
        }

        private static string ToSqliteDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The name SQLite reports in "no such column: X" when X is one of the given parameters,
        /// which JET, finding no such column, takes as a parameter.
        /// </summary>
        internal static string UnknownParameter(SqliteException exception, IList<OleDatabaseCommandParameter> parameters, ICollection<string> bareParameters)
        {
            var match = Regex.Match(exception.Message, @"no such column: (\w+)(?![\w.])");
            if (!match.Success || parameters == null || bareParameters.Contains(match.Groups[1].Value))
                return null;
            return parameters.Any(parameter => string.Equals(parameter.Name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// Reads the result into a table typed as JET types it: Int32 for integer columns and counts,
        /// Boolean, DateTime, Double, String, byte[]. Columns of the same name from different tables
        /// are named "Table.Column", as JET names them.
        /// </summary>
        internal static DataTable ReadTable(SqliteDataReader reader)
        {
            var names = ColumnNames(reader);
            var types = Enumerable.Range(0, reader.FieldCount).Select(i => JetType(reader.GetDataTypeName(i))).ToArray();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                for (var i = 0; i < values.Length; i++)
                    values[i] = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                rows.Add(values);
            }

            var table = new DataTable();
            for (var i = 0; i < names.Length; i++)
            {
                types[i] = types[i] ?? ValueType(rows.Select(row => row[i]));
                table.Columns.Add(names[i], types[i]);
            }
            table.BeginLoadData();
            foreach (var row in rows)
                table.Rows.Add(row.Select((value, i) => ToJetValue(value, types[i])).ToArray());
            table.EndLoadData();
            table.AcceptChanges();
            return table;
        }

        private static string[] ColumnNames(SqliteDataReader reader)
        {
            var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            if (names.Distinct(StringComparer.OrdinalIgnoreCase).Count() == names.Length && !names.Any(name => Regex.IsMatch(name, @":\d+$")))
                return names;

            // SQLite names a repeated column of a "*" "Name:1"; JET names it as below.
            var schema = reader.GetSchemaTable();
            names = names.Select((name, i) => Regex.Replace(name, @":\d+$", string.Empty) == Convert.ToString(schema.Rows[i]["BaseColumnName"]) ? Regex.Replace(name, @":\d+$", string.Empty) : name).ToArray();
            var qualified = names.Select((name, i) => Convert.ToString(schema.Rows[i]["BaseTableName"]) + "." + name).ToArray();
            var result = (string[])names.Clone();
            for (var i = 0; i < names.Length; i++)
            {
                var sameName = Enumerable.Range(0, names.Length).Where(j => string.Equals(names[j], names[i], StringComparison.OrdinalIgnoreCase)).ToList();
                if (sameName.Count == 1)
                    continue;
                // The first of several columns from one table keeps the plain name.
                var firstOfTable = sameName.First(j => string.Equals(qualified[j], qualified[i], StringComparison.OrdinalIgnoreCase)) == i;
                var tableShared = sameName.Count(j => string.Equals(qualified[j], qualified[i], StringComparison.OrdinalIgnoreCase)) > 1;
                result[i] = tableShared && firstOfTable ? names[i] : qualified[i];
            }
            for (var i = 0; i < result.Length; i++)
            {
                var name = result[i];
                for (var n = 1; result.Take(i).Contains(result[i], StringComparer.OrdinalIgnoreCase); n++)
                    result[i] = name + n;
            }
            return result;
        }

        private static Type JetType(string declaredType)
        {
            var type = Regex.Replace(declaredType ?? string.Empty, @"\s*\(.*", string.Empty).ToUpperInvariant();
            switch (type)
            {
                case "":
                    return null;
                case "BIT":
                case "YESNO":
                case "BOOLEAN":
                case "LOGICAL":
                    return typeof(bool);
                case "DATE":
                case "DATETIME":
                case "TIME":
                case "TIMESTAMP":
                    return typeof(DateTime);
                case "DOUBLE":
                case "FLOAT":
                case "REAL":
                case "SINGLE":
                case "NUMERIC":
                case "DECIMAL":
                case "CURRENCY":
                    // Single and Real columns come back as Double here, where OLE DB gives JET's
                    // Single as System.Single. Currency and Decimal columns also come back as
                    // Double, where OLE DB gives them as System.Decimal.
                    return typeof(double);
                case "BLOB":
                case "LONGBINARY":
                case "OLEOBJECT":
                case "BINARY":
                case "VARBINARY":
                case "IMAGE":
                    return typeof(byte[]);
            }
            if (type.Contains("INT") || type == "LONG" || type == "COUNTER")
                return typeof(int);
            return typeof(string);
        }

        /// <summary>
        /// The type of an expression column, which has no declared type, from its values.
        /// </summary>
        private static Type ValueType(IEnumerable<object> values)
        {
            var present = values.Where(value => !(value is DBNull)).ToList();
            if (present.Count == 0)
                return typeof(object);
            if (present.All(value => value is long || value is int))
                return present.All(value => Convert.ToInt64(value) >= int.MinValue && Convert.ToInt64(value) <= int.MaxValue) ? typeof(int) : typeof(long);
            if (present.All(value => value is long || value is int || value is double))
                return typeof(double);
            var first = present[0].GetType();
            return present.All(value => value.GetType() == first) ? first : typeof(object);
        }

        private static object ToJetValue(object value, Type type)
        {
            if (value is DBNull || type == typeof(object) || value.GetType() == type)
                return value;
            if (type == typeof(bool))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            if (type == typeof(DateTime))
                return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            if (type == typeof(byte[]))
                return value is string ? Encoding.UTF8.GetBytes((string)value) : value;
            if (type == typeof(string))
                return value is byte[] ? Encoding.UTF8.GetString((byte[])value) : Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal static void RegisterFunctions()
        {
            SqliteFunction.RegisterFunction(typeof(LeftFunction));
            SqliteFunction.RegisterFunction(typeof(FirstFunction));
            SqliteFunction.RegisterFunction(typeof(LCaseFunction));
            SqliteFunction.RegisterFunction(typeof(StrCompFunction));
        }

        [SqliteFunction(Name = "JetLeft", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal class LeftFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull)
                    return DBNull.Value;
                var text = Convert.ToString(args[0], CultureInfo.InvariantCulture);
                var length = Convert.ToInt32(args[1]);
                return text.Length <= length ? text : text.Substring(0, length);
            }
        }

        [SqliteFunction(Name = "First", Arguments = 1, FuncType = FunctionType.Aggregate)]
        internal class FirstFunction : SqliteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData)
            {
                if (stepNumber == 1)
                    contextData = args[0] ?? DBNull.Value;
            }

            public override object Final(object contextData)
            {
                return contextData ?? DBNull.Value;
            }
        }

        [SqliteFunction(Name = "LCase", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal class LCaseFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0] == null || args[0] is DBNull ? (object)DBNull.Value : Convert.ToString(args[0], CultureInfo.InvariantCulture).ToLowerInvariant();
            }
        }

        /// <summary>
        /// StrComp(a, b, mode): -1, 0 or 1; mode 0 compares binary, other modes without case.
        /// </summary>
        [SqliteFunction(Name = "StrComp", Arguments = 3, FuncType = FunctionType.Scalar)]
        internal class StrCompFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull || args[1] == null || args[1] is DBNull)
                    return DBNull.Value;
                // Every mode other than 0 compares ordinally without case here. JET's text compare
                // follows the sort order of the locale instead, so strings with non-ASCII or
                // punctuation characters can order differently.
                var comparison = Convert.ToInt32(args[2]) == 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                return Math.Sign(string.Compare(Convert.ToString(args[0], CultureInfo.InvariantCulture), Convert.ToString(args[1], CultureInfo.InvariantCulture), comparison));
            }
        }
    }
}
