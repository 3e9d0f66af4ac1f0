/*
 * Starts the updater window unless Processing reports a running process. The command-line argument
 * at index 12 is kept as the error log path, the same position CommandLineDataParser reads it
 * from. Exceptions on the UI thread are written to that log, when one was given, and then end the
 * message loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Dial.WindowsProcessing;

namespace Dial.Catalogues.Updater
{
    public static class Program
    {
        private static string _errorLogFileName;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            if (Processing.IsProcessRunning())
            {
                Application.Exit();
                return;
            }

            // submitted parameters  ( [0] = initial parameter = loading tool itself, [1] = first begin of Downloader argument)
            string[] parameters = Environment.GetCommandLineArgs();

            // GetCommandLineArgs puts the executable at index 0, so positions line up with those
            // UpdateData.ToString writes.
            if (parameters.Length > 12)
            {
                _errorLogFileName = parameters[12];
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Attached before Run so exceptions raised inside the form's message loop reach the
            // handler.
            Application.ThreadException += Application_ThreadException;
            Application.Run(new UpdaterForm());
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            if (!string.IsNullOrEmpty(_errorLogFileName))
            {
                try
                {
                    // Failures while writing the log are swallowed so the updater still exits.
                    TextFileUtilities.WriteToTextFile(_errorLogFileName, e.Exception.Message);
                }
                catch
                {
                }
            }
            Application.ExitThread();
        }
    }
}
