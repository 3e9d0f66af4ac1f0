/*
 * Tests how TimedNotifyer polls a periphery watcher at a set interval and passes the watcher's
 * state changes on as PeripheryChanged events. The first test runs a real DialuxWatcher against a
 * copy of sleep that carries the host program's process name and records each reported state. The
 * other tests check that a zero interval is refused and that a replaced watcher's change is not
 * passed on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Dial.Catalogues.PeripheryObserver;
using Dial.Catalogues.PeripheryObserver.EventArgs;
using Dial.Catalogues.PeripheryObserver.PeripheryWatchers;
using Dial.Dialux;
using Xunit;

namespace Tests.PeripheryObserver
{
    public class TimedNotifyerTests
    {
        // Starts a process under the host program's process name: a copy of sleep named like it.
        private static Process StartHostStandIn()
        {
            // A fresh folder for each call keeps copies from different tests from clashing.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, DIALuxProgram.ProcessName);
            File.Copy("/bin/sleep", exe);
            Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
            return Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Up to 100 checks 50 ms apart, about 5 s, and the final check decides the result.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void RaisesActiveWhenHostStartsAndInactiveWhenItEnds()
        {
            var states = new List<PeripheryState>();
            var notifyer = new TimedNotifyer { IntervalMilliSeconds = 20 };
            notifyer.SetPeripheryWatcher(new DialuxWatcher());
            notifyer.PeripheryChanged += (s, a) => { lock (states) states.Add(((DialuxNotificationEventArgs)a).PeripheryState); };
            notifyer.Start();
            // The first poll raises one event before any host has started.
            Assert.True(WaitFor(() => { lock (states) return states.Count == 1; }));
            Process host = StartHostStandIn();
            try
            {
                Assert.True(WaitFor(() => { lock (states) return states.Contains(PeripheryState.Active); }));
                // At a 20 ms interval this pause allows about ten more polls, so the exact
                // two-state list shows that an unchanged state raises nothing.
                Thread.Sleep(200);
                lock (states) Assert.Equal(new[] { PeripheryState.Inactive, PeripheryState.Active }, states.ToArray());
            }
            finally
            {
                host.Kill();
                host.WaitForExit();
            }
            // Killing the host should bring the third event.
            Assert.True(WaitFor(() => { lock (states) return states.Count == 3; }));
            notifyer.Stop();
            Assert.Equal(PeripheryState.Inactive, states[2]);
        }

        [Fact]
        public void ZeroIntervalIsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new TimedNotifyer { IntervalMilliSeconds = 0 });
        }

        private class SwitchWatcher : PeripheryWatcher
        {
            public PeripheryState Next;
            /// <summary>
            /// The check returns whatever Next holds, so the test sets the state directly.
            /// </summary>
            protected override PeripheryState PerformCheck() { return Next; }
            protected override PeripheryNotificationEventArgs CreatePeripheryChangedEventArgs()
            {
                return new DialuxNotificationEventArgs { PeripheryState = PeripheryState };
            }
        }

        [Fact]
        public void ReplacedWatcherNoLongerForwards()
        {
            int raised = 0;
            var notifyer = new TimedNotifyer();
            var first = new SwitchWatcher();
            notifyer.SetPeripheryWatcher(first);
            notifyer.PeripheryChanged += (s, a) => raised++;
            // After the replacement, the notifyer should no longer pass on events from the first
            // watcher.
            notifyer.SetPeripheryWatcher(new SwitchWatcher());
            first.Next = PeripheryState.Active;
            // This check changes the first watcher to Active, yet raised must stay 0.
            first.CheckCondition();
            Assert.Equal(0, raised);
        }
    }
}
