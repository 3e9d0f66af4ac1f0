// Stand-in for the maker's Dial.Data.OleDatabases exception, in namespace Dial.Exceptions where the
// catalogue catches it: raised when the database cannot be opened or a command fails.
using System;

namespace Dial.Exceptions
{
    public class OleDatabaseException : Exception
    {
        public OleDatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
