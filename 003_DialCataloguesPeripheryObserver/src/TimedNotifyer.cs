/*
 * Polls one periphery watcher on a timer and forwards its change events to this class's own
 * subscribers. SetPeripheryWatcher must be called before Start, because each tick calls the
 * watcher's CheckCondition. Ticks arrive on pool threads, so a lock keeps checks from overlapping,
 * and PeripheryChanged fires on those threads. The interval defaults to 100 ms.
 */
using System;
using System.Timers;
using Dial.Catalogues.PeripheryObserver.PeripheryWatchers;

namespace Dial.Catalogues.PeripheryObserver
{
    public class TimedNotifyer
    {
        private PeripheryWatcher _watcher;

        public int IntervalMilliSeconds
        {
            get { return _intervalMilliSeconds; }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _intervalMilliSeconds = value;
            }
        }

        private readonly Timer _timer = new Timer();
        private int _intervalMilliSeconds = 100;
        private readonly object _RunningTestLock = new object();

        public delegate void PeripheryChangedEventHandler(object sender, EventArgs.PeripheryNotificationEventArgs args);

        public TimedNotifyer()
        {
            _timer.Enabled = false;
            _timer.Interval = 100;
            _timer.Elapsed += TimerElapsed;
        }

        public event PeripheryChangedEventHandler PeripheryChanged;

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed can fire again before a slow check ends, so the lock runs checks one at a
            // time.
            lock (_RunningTestLock)
            {
                _watcher.CheckCondition();
            }
        }

        public void Start()
        {
            // The interval is copied to the timer only here, so changing IntervalMilliSeconds
            // while running takes effect at the next Start.
            _timer.Interval = _intervalMilliSeconds;
            _timer.Enabled = true;
        }

        public void Stop()
        {
            _timer.Enabled = false;
        }

        public void SetPeripheryWatcher(PeripheryWatcher watcher)
        {
            if (watcher == null)
            {
                throw new ArgumentNullException("watcher");
            }
            if (_watcher != null)
            {
                // Detaching the old watcher stops its changes from being forwarded after it has
                // been replaced.
                _watcher.PeripheryChanged -= PeripheryWatcherStateChanged;
            }
            _watcher = watcher;
            _watcher.PeripheryChanged += PeripheryWatcherStateChanged;
        }

        private void PeripheryWatcherStateChanged(object sender, EventArgs.PeripheryNotificationEventArgs args)
        {
            RaisePeripheryChanged(sender, args);
        }

        private void RaisePeripheryChanged(object sender, EventArgs.PeripheryNotificationEventArgs args)
        {
            if (PeripheryChanged == null)
            {
                return;
            }
            PeripheryChanged(sender, args);
        }
    }
}
