using System;

namespace Structure
{
    /// <summary>
    /// Thrown by a repository that is asked to run a command while its database is closed.
    /// </summary>
    public class DatabaseIsClosedExeption : Exception
    {
        public DatabaseIsClosedExeption() : base("The database is closed.")
        {
        }
    }
}
