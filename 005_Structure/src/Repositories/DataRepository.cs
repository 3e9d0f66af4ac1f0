/*
 * Base class for the repositories. It holds one DBI object that all of a repository's calls share,
 * and passes connection and transaction control straight to it. It also wraps DBI's query methods
 * with a connection-state check and console logging, and derived repositories reach each other
 * through Locator.
 */
namespace Structure.Repositories {
    using Dial.Data.OleDatabases;
    using System;
    using System.Data;
    using System.Data.OleDb;

    /// <summary>Description of DataRepository.</summary>
    internal abstract class DataRepository {
        protected DBI.DBI _dbi;
        /// <summary>
        /// Must be set before any derived method that calls Locator.Resolve; the constructor leaves
        /// it null.
        /// </summary>
        public RepositoryLocator Locator { get; set; }

        public static StructureEnums.DatabaseTypes DBMSType => (StructureEnums.DatabaseTypes)DBI.DBI.DBType;

        public OleDatabaseReference OleDbConnection => this._dbi.OleDbConnection;

        protected DataRepository(DBI.DBI dbi) {
            this._dbi = dbi;
        }

        /// <summary>
        /// Throws DatabaseIsClosedExeption unless the connection is Open. Any exception from DBI is
        /// printed to the console and rethrown with its stack trace intact.
        /// </summary>
        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = true) {
            if (this._dbi.State != ConnectionState.Open) {
                throw new DatabaseIsClosedExeption();
            }

            try {
                return this._dbi.ExecuteDBQuery(sqlQuery, parameters, transaction);
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Refuses only a Closed connection; any other state passes through to DBI. Errors are
        /// logged and rethrown as in ExecuteDBQuery.
        /// </summary>
        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction) {
            if (this._dbi.State == ConnectionState.Closed) {
                throw new DatabaseIsClosedExeption();
            }

            try {
                return this._dbi.ExecuteDBNonQuery(sqlQuery, parameters, transaction);
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        public void OpenDBConnection() {
            this._dbi.OpenDBConnection();
        }

        public void BeginTransaction() {
            this._dbi.BeginTransaction();
        }

        public void EndTransaction() {
            this._dbi.EndTransaction();
        }

        public void RollBackTransaction() {
            this._dbi.RollBackTransaction();
        }

        public void CloseDBConnection() {
            this._dbi.CloseDBConnection();
        }

        protected void OnOperationDebug(DBAEventArgs e) {
        }
    }
}
