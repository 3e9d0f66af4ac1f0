/*
 * Base payload for periphery change notifications, holding the sender, the resulting state and
 * free-form metadata.
 */
namespace Dial.Catalogues.PeripheryObserver.EventArgs
{
    public abstract class PeripheryNotificationEventArgs
    {
        public object Sender { get; set; }
        public PeripheryState PeripheryState { get; set; }
        public object MetaData { get; set; }
    }
}
