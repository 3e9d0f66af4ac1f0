using System;
using System.Data;

namespace Structure
{
    /// <summary>
    /// Keeps a DBA's connection open for a using block: opens it if it is closed, and on Dispose
    /// closes it only if this scope opened it, so a connection the caller opened stays open.
    /// </summary>
    public class DbaConnectionScope : IDisposable
    {
        private readonly bool _openedHere;

        public DbaConnectionScope(DBA dba)
        {
            Dba = dba;
            if (dba.State == ConnectionState.Closed)
            {
                dba.OpenDBConnection();
                _openedHere = true;
            }
        }

        public DBA Dba { get; }

        public void Dispose()
        {
            if (_openedHere && Dba.State != ConnectionState.Closed)
            {
                Dba.CloseDBConnection();
            }
        }
    }
}
