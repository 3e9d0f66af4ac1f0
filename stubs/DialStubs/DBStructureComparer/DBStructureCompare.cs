// Stand-in for the maker's database structure comparer (DBStructureComparer): compares the tables
// and columns of a template database with those of a target database (both SQLite files here, see
// the Dial.Data.OleDatabases stand-in) and, when asked, adds to the target every table and column
// that only the template has. Nothing is removed or changed in the target.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace DBStructureComparer
{
    [Flags]
    public enum CompareResult
    {
        /// <summary>Tables or columns were added to the target.</summary>
        Updated = 1,
        /// <summary>The target has every table and column of the template.</summary>
        TargetHasNewVersion = 2,
        /// <summary>A database could not be read or changed.</summary>
        ErrorFlag = 4
    }

    public class DBStructureCompare
    {
        public CompareResult Compare(string templateDatabase, string templatePassword, string targetDatabase, string targetPassword, bool updateTarget)
        {
            try
            {
                Dictionary<string, string> templateCreateStatements;
                Dictionary<string, Dictionary<string, string>> templateTables;
                using (SqliteConnection template = Open(templateDatabase, templatePassword))
                {
                    templateTables = ReadTables(template, out templateCreateStatements);
                }

                using (SqliteConnection target = Open(targetDatabase, targetPassword))
                {
                    Dictionary<string, string> targetCreateStatements;
                    Dictionary<string, Dictionary<string, string>> targetTables = ReadTables(target, out targetCreateStatements);

                    var statements = new List<string>();
                    foreach (var table in templateTables)
                    {
                        Dictionary<string, string> targetColumns;
                        if (!targetTables.TryGetValue(table.Key, out targetColumns))
                        {
                            statements.Add(templateCreateStatements[table.Key]);
                            continue;
                        }
                        foreach (var column in table.Value)
                        {
                            if (!targetColumns.ContainsKey(column.Key))
                                statements.Add("ALTER TABLE " + Quote(table.Key) + " ADD COLUMN " + column.Value);
                        }
                    }

                    if (statements.Count == 0)
                        return CompareResult.TargetHasNewVersion;
                    if (!updateTarget)
                        return 0;

                    using (SqliteTransaction transaction = target.BeginTransaction())
                    {
                        foreach (string statement in statements)
                        {
                            using (var command = new SqliteCommand(statement, target, transaction))
                                command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                    return CompareResult.Updated | CompareResult.TargetHasNewVersion;
                }
            }
            catch (Exception)
            {
                return CompareResult.ErrorFlag;
            }
        }

        private static SqliteConnection Open(string path, string password)
        {
            string connectionString = "Data Source=" + path + ";Version=3;FailIfMissing=True;";
            if (!string.IsNullOrEmpty(password))
                connectionString += "Password=" + password + ";";
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Gives each table's columns by name with their definitions (as ALTER TABLE ... ADD COLUMN
        /// takes them: NOT NULL only with a default, as SQLite requires) and each table's CREATE
        /// statement. Names are compared without case, as JET does.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ReadTables(SqliteConnection connection, out Dictionary<string, string> createStatements)
        {
            var tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            createStatements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var command = new SqliteCommand("SELECT name, sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'", connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    createStatements[reader.GetString(0)] = reader.GetString(1);
            }

            foreach (string table in createStatements.Keys)
            {
                var columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (var command = new SqliteCommand("PRAGMA table_info(" + Quote(table) + ")", connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = Convert.ToString(reader["name"]);
                        string definition = Quote(name) + " " + Convert.ToString(reader["type"]);
                        if (reader["dflt_value"] != DBNull.Value)
                        {
                            definition += " DEFAULT " + Convert.ToString(reader["dflt_value"]);
                            if (Convert.ToInt32(reader["notnull"]) != 0)
                                definition += " NOT NULL";
                        }
                        columns[name] = definition;
                    }
                }
                tables[table] = columns;
            }
            return tables;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
