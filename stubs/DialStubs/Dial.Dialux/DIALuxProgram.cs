// Stand-in for the lighting-design host program's own library (Dial.Dialux.DIALuxProgram).
// The host program is not rebuilt: this class only answers whether its process runs on this
// machine, looked up by the process name "DIALux". What the catalogue sends the host program
// (the ULD stand-in's sends) arrives as files in Inbox.
using System;
using System.Diagnostics;
using System.IO;

namespace Dial.Dialux
{
    public static class DIALuxProgram
    {
        public const string ProcessName = "DIALux";

        /// <summary>
        /// The folder named by the environment variable DIALUX_INBOX, else &lt;temp&gt;/DIALux/Inbox.
        /// </summary>
        public static string Inbox
        {
            get
            {
                string inbox = Environment.GetEnvironmentVariable("DIALUX_INBOX");
                return string.IsNullOrEmpty(inbox) ? Path.Combine(Path.GetTempPath(), "DIALux", "Inbox") : inbox;
            }
        }

        public static bool IsRunning()
        {
            return Process.GetProcessesByName(ProcessName).Length > 0;
        }
    }
}
