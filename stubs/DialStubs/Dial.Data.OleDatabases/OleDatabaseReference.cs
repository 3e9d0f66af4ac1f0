// Stand-in for the System.Data.OleDb.OleDbConnection that the maker's Dial.Data.OleDatabases
// library hands out (OleDatabaseConnection.Reference, OleDatabaseAccess.Connection). Neither JET
// nor an OLE DB provider exists here: the catalogue database file is a SQLite file, reached
// through Mono.Data.Sqlite. The code's JET SQL is put into SQLite's by JetSql; the OLE DB schema
// calls the code makes (GetSchema "Tables"/"Indexes", GetOleDbSchemaTable Tables) are answered
// from the SQLite file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dial.Exceptions;
using Mono.Data.Sqlite;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseReference
    {
        /// <summary>
        /// The SQLite text of each JET statement, with its placeholder names in binding order and
        /// the names written without colon that JET took as parameters.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Tuple<string, List<string>, HashSet<string>>> Translations =
            new ConcurrentDictionary<string, Tuple<string, List<string>, HashSet<string>>>();

        private readonly SqliteConnection _connection;
        private readonly string _path;
        private SqliteTransaction _transaction;

        static OleDatabaseReference()
        {
            JetSql.RegisterFunctions();
        }

        internal OleDatabaseReference(string pathToDatabaseFile)
        {
            // MONO_IOMAP maps the code's backslashes for managed file access only, not for SQLite.
            _path = Path.DirectorySeparatorChar == '/' ? pathToDatabaseFile.Replace('\\', '/') : pathToDatabaseFile;
            var builder = new SqliteConnectionStringBuilder { DataSource = _path, FailIfMissing = true };
            _connection = new SqliteConnection(builder.ConnectionString);
        }

        public ConnectionState State => _connection.State;

        internal void Open()
        {
            if (_connection.State == ConnectionState.Open)
                return;
            try
            {
                _connection.Open();
                using (var command = new SqliteCommand("PRAGMA busy_timeout = 10000", _connection))
                    command.ExecuteNonQuery();
            }
            catch (SqliteException exception)
            {
                _connection.Close();
                throw new OleDatabaseException("Could not open the database " + _path + ": " + exception.Message, exception);
            }
        }

        internal void Close()
        {
            RollBackTransaction();
            _connection.Close();
        }

        /// <summary>
        /// One transaction per connection, as with JET: while one is open, Begin changes nothing
        /// and End or RollBack ends it.
        /// </summary>
        internal void BeginTransaction()
        {
            if (_transaction == null)
                _transaction = _connection.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        internal void EndTransaction()
        {
            var transaction = _transaction;
            _transaction = null;
            try
            {
                transaction?.Commit();
            }
            catch (SqliteException exception)
            {
                throw new OleDatabaseException(exception.Message, exception);
            }
        }

        internal void RollBackTransaction()
        {
            var transaction = _transaction;
            _transaction = null;
            transaction?.Rollback();
        }

        internal DataTable ExecuteQuery(string sql, IList<OleDatabaseCommandParameter> parameters)
        {
            return Execute(sql, parameters, command =>
            {
                using (var reader = command.ExecuteReader())
                    return JetSql.ReadTable(reader);
            });
        }

        internal int ExecuteNonQuery(string sql, IList<OleDatabaseCommandParameter> parameters)
        {
            var alterColumn = JetSql.AlterColumn.Match(sql);
            if (alterColumn.Success)
                return AlterColumn(JetSql.PlainName(alterColumn.Groups[1].Value), JetSql.PlainName(alterColumn.Groups[2].Value), alterColumn.Groups[3].Value);
            return Execute(sql, parameters, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// A table for a statement that returns rows, else the number of rows it changed.
        /// </summary>
        internal object ExecuteCommand(string sql)
        {
            return Execute(sql, null, command =>
            {
                using (var reader = command.ExecuteReader())
                    return reader.FieldCount > 0 ? JetSql.ReadTable(reader) : (object)reader.RecordsAffected;
            });
        }

        private T Execute<T>(string sql, IList<OleDatabaseCommandParameter> parameters, Func<SqliteCommand, T> run)
        {
            while (true)
            {
                var translation = Translations.GetOrAdd(sql, text => Translate(text, new HashSet<string>(StringComparer.OrdinalIgnoreCase)));
                using (var command = new SqliteCommand(translation.Item1, _connection, _transaction))
                {
                    for (var i = 0; i < translation.Item2.Count; i++)
                    {
                        if (parameters == null || i >= parameters.Count)
                            throw new OleDatabaseException("No value given for one or more required parameters.", null);
                        command.Parameters.Add(new SqliteParameter("@p" + i, JetSql.ToSqliteValue(parameters[i])));
                    }
                    try
                    {
                        return run(command);
                    }
                    catch (SqliteException exception)
                    {
                        var name = JetSql.UnknownParameter(exception, parameters, translation.Item3);
                        if (name == null)
                            throw new OleDatabaseException(exception.Message, exception);
                        Translations[sql] = Translate(sql, new HashSet<string>(translation.Item3.Concat(new[] { name }), StringComparer.OrdinalIgnoreCase));
                    }
                }
            }
        }

        private static Tuple<string, List<string>, HashSet<string>> Translate(string sql, HashSet<string> bareParameters)
        {
            var placeholders = new List<string>();
            return Tuple.Create(JetSql.Translate(sql, bareParameters, placeholders), placeholders, bareParameters);
        }

        /// <summary>
        /// ALTER TABLE ... ALTER COLUMN, which SQLite lacks: the table is built again with the
        /// column's new type, its rows and indexes copied.
        /// </summary>
        private int AlterColumn(string table, string column, string type)
        {
            var tableSql = Convert.ToString(Raw("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0", table).Rows.Cast<DataRow>().Select(row => row[0]).FirstOrDefault());
            var definition = new Regex(@"([(,]\s*)(\[" + Regex.Escape(column) + @"\]|`" + Regex.Escape(column) + @"`|" + Regex.Escape(column) + @")(\s+)(\w+(?:\s*\(\s*\d+\s*\))?)", RegexOptions.IgnoreCase);
            if (!definition.IsMatch(tableSql))
                throw new OleDatabaseException("Field '" + table + "." + column + "' not found.", null);

            var indexes = Raw("SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @p0 AND sql IS NOT NULL", table).Rows.Cast<DataRow>().Select(row => (string)row[0]).ToList();
            var temporary = "JetAlterColumn_" + table;
            Raw("CREATE TABLE [" + temporary + "] " + definition.Replace(tableSql.Substring(tableSql.IndexOf('(')), "${1}${2}${3}" + JetSql.ColumnType(type), 1));
            Raw("INSERT INTO [" + temporary + "] SELECT * FROM [" + table + "]");
            Raw("DROP TABLE [" + table + "]");
            Raw("ALTER TABLE [" + temporary + "] RENAME TO [" + table + "]");
            foreach (var index in indexes)
                Raw(index);
            return 0;
        }

        /// <summary>
        /// Writes a compacted copy of the database to the given file.
        /// </summary>
        internal void Vacuum(string pathToCopy)
        {
            Raw("VACUUM INTO @p0", pathToCopy);
        }

        /// <summary>
        /// SQL written for SQLite, run as it is.
        /// </summary>
        private DataTable Raw(string sql, params object[] values)
        {
            using (var command = new SqliteCommand(sql, _connection, _transaction))
            {
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
                try
                {
                    using (var reader = command.ExecuteReader())
                        return JetSql.ReadTable(reader);
                }
                catch (SqliteException exception)
                {
                    throw new OleDatabaseException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// The OLE DB Tables schema (TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE); the
        /// restrictions are catalog, schema, name and type.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Tables)
                throw new ArgumentException("Only the Tables schema is available.", nameof(schema));
            return Tables(restrictions);
        }

        /// <summary>
        /// The OLE DB "Tables" collection as GetOleDbSchemaTable gives it, and "Indexes"
        /// (TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, INDEX_NAME) with the restrictions catalog,
        /// schema, index name, type and table name.
        /// </summary>
        public DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            switch (collectionName)
            {
                case "Tables":
                    return Tables(restrictionValues);
                case "Indexes":
                    return Raw("SELECT * FROM (SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, tbl_name AS TABLE_NAME, " +
                               "CASE WHEN substr(name, 1, length(tbl_name) + 1) = tbl_name || '.' THEN substr(name, length(tbl_name) + 2) ELSE name END AS INDEX_NAME " +
                               "FROM sqlite_master WHERE type = 'index') WHERE (@p0 IS NULL OR INDEX_NAME = @p0 COLLATE NOCASE) AND (@p1 IS NULL OR TABLE_NAME = @p1 COLLATE NOCASE)",
                               Restriction(restrictionValues, 2), Restriction(restrictionValues, 4));
                default:
                    throw new ArgumentException("Only the Tables and Indexes collections are available.", nameof(collectionName));
            }
        }

        private DataTable Tables(object[] restrictions)
        {
            return Raw("SELECT * FROM (SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, name AS TABLE_NAME, " +
                       "CASE WHEN type = 'view' THEN 'VIEW' WHEN name LIKE 'sqlite!_%' ESCAPE '!' THEN 'SYSTEM TABLE' ELSE 'TABLE' END AS TABLE_TYPE " +
                       "FROM sqlite_master WHERE type IN ('table', 'view')) WHERE (@p0 IS NULL OR TABLE_NAME = @p0 COLLATE NOCASE) AND (@p1 IS NULL OR TABLE_TYPE = @p1) ORDER BY TABLE_NAME",
                       Restriction(restrictions, 2), Restriction(restrictions, 3));
        }

        private static object Restriction(object[] restrictions, int index)
        {
            return restrictions != null && index < restrictions.Length ? restrictions[index] : null;
        }
    }
}
