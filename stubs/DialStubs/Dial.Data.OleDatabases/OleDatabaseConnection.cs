// Stand-in for the maker's Dial.Data.OleDatabases connection class: a connection to one
// catalogue database file whose Reference is the connection object itself (see
// OleDatabaseReference). The password of a JET file has no counterpart and is not used.
using System.Data;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseConnection
    {
        public OleDatabaseConnection(string pathToDatabaseFile, string password)
        {
            Reference = new OleDatabaseReference(pathToDatabaseFile);
        }

        public OleDatabaseReference Reference { get; }

        public ConnectionState State => Reference.State;

        public void Open()
        {
            Reference.Open();
        }

        public void Close()
        {
            Reference.Close();
        }
    }
}
