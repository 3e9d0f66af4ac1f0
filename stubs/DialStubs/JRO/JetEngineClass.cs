// Stand-in for the COM library JRO (Jet and Replication Objects), JetEngineClass.CompactDatabase.
// The catalogue database is a SQLite file here (see Dial.Data.OleDatabases): compacting writes a
// compacted copy of the source file to the target file, which must not exist yet, as with JET.
using System;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;

namespace JRO
{
    public class JetEngineClass
    {
        /// <summary>
        /// Both arguments are JET connection strings, e.g. "Data Source=C:\x.mdb".
        /// </summary>
        public void CompactDatabase(string sourceConnection, string destinationConnection)
        {
            var destination = DataSource(destinationConnection);
            if (File.Exists(destination))
                throw new IOException("Database '" + destination + "' already exists.");

            var source = new OleDatabaseConnection(DataSource(sourceConnection), string.Empty);
            source.Open();
            try
            {
                source.Reference.Vacuum(destination);
            }
            finally
            {
                source.Close();
            }
        }

        private static string DataSource(string connectionString)
        {
            var dataSource = connectionString.Split(';').Select(part => part.Split(new[] { '=' }, 2))
                .FirstOrDefault(pair => pair.Length == 2 && string.Equals(pair[0].Trim(), "Data Source", StringComparison.OrdinalIgnoreCase));
            if (dataSource == null)
                throw new ArgumentException("No Data Source in '" + connectionString + "'.");
            return Path.DirectorySeparatorChar == '/' ? dataSource[1].Trim().Replace('\\', '/') : dataSource[1].Trim();
        }
    }
}
