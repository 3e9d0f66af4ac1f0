// Stand-in for the maker's Dial.Data.OleDatabases command class: one SQL statement on an open
// connection.
using System;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseCommand : IDisposable
    {
        private readonly OleDatabaseReference _connection;
        private readonly string _sql;

        public OleDatabaseCommand(OleDatabaseReference connection, string sql)
        {
            _connection = connection;
            _sql = sql;
        }

        /// <summary>
        /// A DataTable for a statement that returns rows, else the number of rows it changed.
        /// </summary>
        public object Execute()
        {
            return _connection.ExecuteCommand(_sql);
        }

        // The statement holds nothing open between runs.
        public void Dispose()
        {
        }
    }
}
