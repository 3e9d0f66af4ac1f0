// Stand-in for the maker's Dial.Data.OleDatabases access class: one catalogue database file with
// its connection, transaction and commands. The file is a SQLite file (see OleDatabaseReference);
// the password of a JET file has no counterpart and is not used.
using System.Data;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseAccess
    {
        public OleDatabaseAccess(string pathToDatabaseFile, string password)
        {
            Connection = new OleDatabaseReference(pathToDatabaseFile);
        }

        public OleDatabaseReference Connection { get; }

        public ConnectionState State => Connection.State;

        public void OpenDBConnection()
        {
            Connection.Open();
        }

        public void CloseDBConnection()
        {
            Connection.Close();
        }

        public void BeginTransaction()
        {
            Connection.BeginTransaction();
        }

        public void EndTransaction()
        {
            Connection.EndTransaction();
        }

        public void RollBackTransaction()
        {
            Connection.RollBackTransaction();
        }

        public DataTable ExecuteDBQuery(string sqlQuery)
        {
            return ExecuteDBQuery(sqlQuery, null, false);
        }

        // The transaction flag needs no handling: SQLite runs every command of the connection in
        // its open transaction, if there is one.
        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            return Connection.ExecuteQuery(sqlQuery, parameters);
        }

        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            return Connection.ExecuteNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// The first column of the first row, or null when there is no row.
        /// </summary>
        public object ExecuteScalarDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            var table = Connection.ExecuteQuery(sqlQuery, parameters);
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }
    }
}
