// Stand-in for the maker's process helpers (Dial.WindowsProcessing.Processing): whether another
// copy of the running program is already running, and starting a program with arguments.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Dial.WindowsProcessing
{
    public static class Processing
    {
        /// <summary>
        /// True when another process runs the same program as the current process.
        /// </summary>
        public static bool IsProcessRunning()
        {
            Process current = Process.GetCurrentProcess();
            return Process.GetProcesses().Any(process => process.Id != current.Id && GetProgramName(process) == current.ProcessName);
        }

        public static void StartProcess(string fileName, ProcessWindowStyle windowStyle, string arguments, bool waitForExit)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments) { WindowStyle = windowStyle, UseShellExecute = false };
            Process process = Process.Start(startInfo);
            if (waitForExit && process != null)
            {
                process.WaitForExit();
            }
        }

        private static string GetProgramName(Process process)
        {
            try
            {
                // Mono names other managed processes after the runtime; their program is the first .exe of the command line.
                string commandLineFile = "/proc/" + process.Id + "/cmdline";
                if (process.ProcessName.StartsWith("mono") && File.Exists(commandLineFile))
                {
                    string program = File.ReadAllText(commandLineFile).Split('\0').FirstOrDefault(x => x.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
                    return program == null ? process.ProcessName : Path.GetFileNameWithoutExtension(program);
                }
                return process.ProcessName;
            }
            catch (Exception)
            {
                // The process has ended meanwhile.
                return null;
            }
        }
    }
}
