// Stand-in for the maker's profiling helper MyProfiler.TimeIt: measures named sections of code and
// writes the time of each measured section to the trace.
using System.Collections.Generic;
using System.Diagnostics;

namespace MyProfiler
{
    public static class TimeIt
    {
        private static readonly Dictionary<string, Stopwatch> Watches = new Dictionary<string, Stopwatch>();

        public static void Start(string name)
        {
            lock (Watches)
            {
                Stopwatch watch;
                if (!Watches.TryGetValue(name, out watch))
                {
                    watch = new Stopwatch();
                    Watches.Add(name, watch);
                }

                watch.Restart();
            }
        }

        public static void Stop(string name)
        {
            lock (Watches)
            {
                Stopwatch watch;
                if (Watches.TryGetValue(name, out watch) && watch.IsRunning)
                {
                    watch.Stop();
                    Trace.WriteLine(string.Format("TimeIt {0}: {1} ms", name, watch.Elapsed.TotalMilliseconds));
                }
            }
        }
    }
}
