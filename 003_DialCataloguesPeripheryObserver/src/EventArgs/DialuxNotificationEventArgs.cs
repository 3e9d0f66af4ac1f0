/*
 * Carries Dialux-specific details alongside the shared periphery state in change notifications.
 */
using System;

namespace Dial.Catalogues.PeripheryObserver.EventArgs
{
    public class DialuxNotificationEventArgs : PeripheryNotificationEventArgs
    {
        public string InstallationPath { get; set; }
        public Version DetectedVersion { get; set; }
    }
}
