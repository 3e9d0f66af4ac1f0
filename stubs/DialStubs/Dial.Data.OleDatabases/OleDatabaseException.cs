// Stand-in for the maker's Dial.Data.OleDatabases exception: raised when the database cannot be
// opened or a command fails.
using System;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseException : Exception
    {
        public OleDatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
