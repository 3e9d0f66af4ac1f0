// Stand-in for the maker's logging library Dial.Infrastructure.Logging: a factory that hands out
// one logger per type; each logger writes its lines (time, level, type, message) to the trace.
using System;
using System.Diagnostics;

namespace Dial.Infrastructure.Logging
{
    public interface ILogger
    {
        void Info(string message);

        void Error(string message);

        void Error(Exception exception);
    }

    public class LoggerFactory
    {
        public static LoggerFactory Instance { get; } = new LoggerFactory();

        public ILogger CreateForType<T>()
        {
            return new TraceLogger(typeof(T).FullName);
        }

        private class TraceLogger : ILogger
        {
            private readonly string _name;

            public TraceLogger(string name)
            {
                _name = name;
            }

            public void Info(string message)
            {
                Write("INFO", message);
            }

            public void Error(string message)
            {
                Write("ERROR", message);
            }

            public void Error(Exception exception)
            {
                Write("ERROR", exception == null ? string.Empty : exception.ToString());
            }

            private void Write(string level, string message)
            {
                Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}", DateTime.Now, level, _name, message));
            }
        }
    }
}
