/*
 * Reports whether the Dialux program is running as a periphery state, and turns any exception from
 * that check into Unknown.
 */
using Dial.Catalogues.PeripheryObserver.EventArgs;
using Dial.Dialux;

namespace Dial.Catalogues.PeripheryObserver.PeripheryWatchers
{
    public class DialuxWatcher : PeripheryWatcher
    {
        protected override PeripheryState PerformCheck()
        {
            try
            {
                return DIALuxProgram.IsRunning() ? PeripheryState.Active : PeripheryState.Inactive;
            }
            catch (System.Exception)
            {
                return PeripheryState.Unknown;
            }
        }

        protected override PeripheryNotificationEventArgs CreatePeripheryChangedEventArgs()
        {
            // The base class stores the new state before calling this, so the args carry it; the
            // other fields stay at their defaults.
            return new DialuxNotificationEventArgs { PeripheryState = PeripheryState };
        }
    }
}
