using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using StandardCatalogue;
using Structure;
using Xunit;

namespace Tests.CatalogueActions
{
    /// <summary>
    /// The catalogue window (needs an X display, e.g. xvfb-run) on its own thread, started as
    /// StandardCatalogue.exe 2057 2057 starts it, on a database made by the 005 example whose
    /// light-emitting surfaces are 150 × 50 mm (so that a quarter turn shows). The registry
    /// stand-in points at it, the host's inbox is a folder of its own, and a recording xdg-open
    /// stands first on PATH. Modal dialogs are answered by Answer, else closed with Cancel.
    /// </summary>
    public sealed class CatalogueWindow : IDisposable
    {
        private readonly string _oldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly Thread _thread;
        private Process _host;

        public CatalogueWindow()
        {
            Folder = Path.Combine(Path.GetTempPath(), "catalogue-actions-" + Guid.NewGuid().ToString("N"));
            Inbox = Path.Combine(Folder, "Inbox");
            Opened = Path.Combine(Folder, "opened.log");
            string database = Path.Combine(Folder, "Database", "Catalogue.dxb");
            Assembly.Load("CatalogueExample").EntryPoint.Invoke(null, new object[] { new[] { database } });
            var dba = new DBA(database);
            dba.OpenDBConnection();
            dba.ExecuteDBNonQuery("UPDATE Geometry SET SizeY = 0.05 WHERE SizeZ = 0");
            dba.CloseDBConnection();

            string updateServer = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/UpdateServer"));
            System.IO.File.WriteAllText(Path.Combine(Folder, "{ED358CA7-05DB-485B-9264-270154B843B5}.xml"), "<Catalogue><CatalogueUpdateInfo>" + updateServer + "/ReleaseInformation.xml</CatalogueUpdateInfo><Databases>"
                + "<Database Label=\"default\" DatabasePath=\"Database\" DatabaseUpdateIndex=\"" + updateServer + "/CatalogueUpdateIndex.xml\" /></Databases></Catalogue>");
            Directory.CreateDirectory(Path.Combine(Folder, "bin"));
            Executable(Path.Combine(Folder, "bin", "xdg-open"), "#!/bin/sh\necho \"$@\" >> \"" + Opened + "\"\n");
            Environment.SetEnvironmentVariable("CATALOGUE_REGISTRY", Folder);
            Environment.SetEnvironmentVariable("DIALUX_INBOX", Inbox);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Folder, "bin") + ":" + _oldPath);

            var shown = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                Catalogue = new Catalogue(2057, 2057);
                var dialogs = new System.Windows.Forms.Timer { Interval = 100 };
                dialogs.Tick += (sender, e) => AnswerDialog();
                dialogs.Start();
                Catalogue.Shown += (sender, e) => shown.Set();
                Application.Run(Catalogue);
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(90)), "The catalogue window did not show.");
        }

        public string Folder { get; private set; }

        public string Inbox { get; private set; }

        /// <summary>What the recording xdg-open was given, one line a call.</summary>
        public string Opened { get; private set; }

        public Catalogue Catalogue { get; private set; }

        /// <summary>The titles of the modal dialogs that showed.</summary>
        public List<string> Dialogs { get; } = new List<string>();

        /// <summary>Answers the next modal dialog.</summary>
        public Action<Form> Answer { get; set; }

        public T Do<T>(Func<T> work)
        {
            return (T)Catalogue.Invoke(work);
        }

        public void Do(Action work)
        {
            Catalogue.Invoke(work);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Catalogue).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Catalogue);
        }

        public DataGridView Grid
        {
            get { return Get<DataGridView>("dgvResult"); }
        }

        /// <summary>A click on the control; like a mouse click, none on a disabled control.</summary>
        public void Click(string control)
        {
            if (Do(() => Get<Control>(control).Enabled))
            {
                Raise(Get<Control>(control), "OnClick", EventArgs.Empty);
            }
        }

        /// <summary>Raises a mouse event of the control through its On... method.</summary>
        public void Raise(Control control, string method, EventArgs args)
        {
            Do(() => typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args }));
        }

        /// <summary>Selects the result rows of these article numbers.</summary>
        public void Select(params string[] numbers)
        {
            Do(() =>
            {
                Grid.ClearSelection();
                foreach (DataGridViewRow row in Grid.Rows)
                {
                    row.Selected = numbers.Contains(row.Cells["Article_ArticleNumber"].Value as string);
                }
            });
        }

        /// <summary>
        /// Starts or stops the host stand-in, a copy of sleep named DIALux, and waits for the send
        /// button to follow (any process of that name on the machine counts as the host).
        /// </summary>
        public bool HostRunning
        {
            set
            {
                if (value)
                {
                    string exe = Path.Combine(Folder, "bin", "DIALux");
                    if (!System.IO.File.Exists(exe))
                    {
                        System.IO.File.Copy("/bin/sleep", exe);
                    }
                    _host = Process.Start(new ProcessStartInfo(exe, "120") { UseShellExecute = false });
                    Environment.SetEnvironmentVariable("DIALUX_INBOX", Inbox);
                }
                else if (_host != null)
                {
                    _host.Kill();
                    _host.WaitForExit();
                    _host = null;
                }
                Assert.True(WaitFor(() => Do(() => Get<Control>("pbUseArticleInDx").Enabled) == value));
            }
        }

        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        private static void Executable(string path, string script)
        {
            System.IO.File.WriteAllText(path, script);
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        private void AnswerDialog()
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != Catalogue && form.Visible && form.Modal);
            if (dialog == null)
            {
                return;
            }

            Dialogs.Add(dialog.Text);
            Action<Form> answer = Answer ?? (form => form.DialogResult = DialogResult.Cancel);
            Answer = null;
            answer(dialog);
        }

        public void Dispose()
        {
            HostRunning = false;
            Do(() => Catalogue.Close());
            _thread.Join(TimeSpan.FromSeconds(30));
            Environment.SetEnvironmentVariable("PATH", _oldPath);
        }
    }
}
