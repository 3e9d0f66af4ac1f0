namespace DBI
{
    using System.Data;
    using Dial.Data.OleDatabases;
    using Structure;

    /// <summary>
    /// Database interface of one catalogue file, the only way the repositories reach the data.
    /// It hands every command to the Dial.Data.OleDatabases access of the file and refuses
    /// commands while the database is closed.
    /// </summary>
    public class DBI
    {
        private readonly OleDatabaseAccess _databaseAccess;

        public DBI(string pathToDatabaseFile)
        {
            _databaseAccess = new OleDatabaseAccess(pathToDatabaseFile, string.Empty);
        }

        /// <summary>
        /// Catalogue databases are Access files.
        /// </summary>
        public static StructureEnums.DatabaseTypes DBType { get; } = StructureEnums.DatabaseTypes.AccessFile;

        public ConnectionState State => _databaseAccess.State;

        public OleDatabaseReference OleDbConnection => _databaseAccess.Connection;

        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            ThrowIfClosed();
            return _databaseAccess.ExecuteDBQuery(sqlQuery, parameters, transaction);
        }

        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            ThrowIfClosed();
            return _databaseAccess.ExecuteDBNonQuery(sqlQuery, parameters, transaction);
        }

        /// <summary>
        /// Runs SQL that takes no parameters, as written.
        /// </summary>
        public DataTable ExecuteDBQueryRaw(string sqlQuery, bool transaction)
        {
            return ExecuteDBQuery(sqlQuery, null, transaction);
        }

        public int ExecuteDBNonQueryRaw(string sqlQuery, bool transaction)
        {
            return ExecuteDBNonQuery(sqlQuery, null, transaction);
        }

        public void OpenDBConnection()
        {
            _databaseAccess.OpenDBConnection();
        }

        public void CloseDBConnection()
        {
            _databaseAccess.CloseDBConnection();
        }

        public void BeginTransaction()
        {
            _databaseAccess.BeginTransaction();
        }

        public void EndTransaction()
        {
            _databaseAccess.EndTransaction();
        }

        public void RollBackTransaction()
        {
            _databaseAccess.RollBackTransaction();
        }

        private void ThrowIfClosed()
        {
            if (State == ConnectionState.Closed)
            {
                throw new DatabaseIsClosedExeption();
            }
        }
    }
}
