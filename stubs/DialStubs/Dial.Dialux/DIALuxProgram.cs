// Stand-in for the lighting-design host program's own library (Dial.Dialux.DIALuxProgram).
// The host program is not rebuilt: this class only answers whether its process runs on this
// machine, looked up by the process name "DIALux".
using System.Diagnostics;

namespace Dial.Dialux
{
    public static class DIALuxProgram
    {
        public const string ProcessName = "DIALux";

        public static bool IsRunning()
        {
            return Process.GetProcessesByName(ProcessName).Length > 0;
        }
    }
}
