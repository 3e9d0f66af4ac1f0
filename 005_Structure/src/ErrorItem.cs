using System;

namespace Structure
{
    /// <summary>
    /// An error collected by the database updater and its fixers; the exception may be null.
    /// </summary>
    public class ErrorItem
    {
        public ErrorItem(Exception exception, string message)
        {
            Exception = exception;
            Message = message;
        }

        public Exception Exception { get; private set; }

        public string Message { get; private set; }
    }
}
