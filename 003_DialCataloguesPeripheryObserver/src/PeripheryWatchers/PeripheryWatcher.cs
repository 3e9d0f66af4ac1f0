/*
 * Base for watchers that poll some condition. CheckCondition runs the subclass's PerformCheck and
 * stores the result through the PeripheryState setter. The setter raises PeripheryChanged only
 * when the value differs from the last one, using args the subclass builds after the new state is
 * stored.
 */
using System;
using Dial.Catalogues.PeripheryObserver.EventArgs;

namespace Dial.Catalogues.PeripheryObserver.PeripheryWatchers
{
    public abstract class PeripheryWatcher
    {
        public delegate void PeripheryChangedEventHandler(object sender, EventArgs.PeripheryNotificationEventArgs args);

        /// <summary>
        /// Starts at Unknown, so a first check returning Unknown raises no event, while Unknown to
        /// Active does.
        /// </summary>
        private PeripheryState _lastPeripheryState;

        public PeripheryState PeripheryState
        {
            get { return _lastPeripheryState; }
            protected set
            {
                if (value == _lastPeripheryState)
                {
                    return;
                }
                _lastPeripheryState = value;
                RaisePeripheryChangedEvent();
            }
        }

        protected abstract PeripheryState PerformCheck();

        public void CheckCondition()
        {
            PeripheryState = PerformCheck();
        }

        public event PeripheryChangedEventHandler PeripheryChanged;

        private void RaisePeripheryChangedEvent()
        {
            if (PeripheryChanged != null)
            {
                PeripheryChanged(this, CreatePeripheryChangedEventArgs());
            }
        }

        protected abstract PeripheryNotificationEventArgs CreatePeripheryChangedEventArgs();
    }
}
