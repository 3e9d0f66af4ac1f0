using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dial.Catalogues.Update;
using StandardCatalogue;
using Xunit;

namespace Tests.CatalogueUpdates
{
    /// <summary>
    /// A catalogue database made by the 005 example, an update server stand-in of its own (a release of
    /// the given version, one update of the database of the given date, 3 MiB) and the registry
    /// stand-in pointing at both, or at an address nobody answers. Show starts the catalogue window
    /// (needs an X display) on its own thread as StandardCatalogue.exe 2057 2057 starts it; modal
    /// dialogs are closed with Cancel.
    /// </summary>
    internal sealed class UpdateCatalogue : IDisposable
    {
        internal const long PackageSize = 3 * 1024 * 1024;

        private Thread _thread;

        public UpdateCatalogue(string releaseVersion, DateTime databaseUpdateDate, bool reachable)
            : this(Path.Combine(Path.GetTempPath(), "catalogue-updates-" + Guid.NewGuid().ToString("N")), reachable ? null : "http://127.0.0.1:1/")
        {
            Assembly.Load("CatalogueExample").EntryPoint.Invoke(null, new object[] { new[] { Database } });

            string server = Path.Combine(Folder, "Server");
            Directory.CreateDirectory(server);
            File.WriteAllBytes(Path.Combine(server, "Catalogue.dxb"), new byte[PackageSize]);
            Write(Path.Combine(server, "ReleaseInformation.xml"), new CatalogueUpdateReleaseInformation { Version = releaseVersion, UpdateFiles = new CatalogueUpdateFile[0] });
            var package = new CatalogueUpdateFile { OriginUri = "Catalogue.dxb", OriginFileSize = PackageSize, FileName = "Catalogue.dxb" };
            Write(Path.Combine(server, "CatalogueUpdateIndex.xml"), new CatalogueDatabaseUpdateIndex { Updates = new[] { new CatalogueDatabaseUpdateInformation { DatabaseDate = databaseUpdateDate, MinimumProductVersion = "0.0", UpdateFiles = new[] { package } } } });

            File.WriteAllText(Path.Combine(Folder, "{ED358CA7-05DB-485B-9264-270154B843B5}.xml"), "<Catalogue><CatalogueUpdateInfo>" + ServerUri + "ReleaseInformation.xml</CatalogueUpdateInfo><Databases>"
                + "<Database Label=\"default\" DatabasePath=\"Database\" DatabaseUpdateIndex=\"" + ServerUri + "CatalogueUpdateIndex.xml\" /></Databases></Catalogue>");
            Environment.SetEnvironmentVariable("CATALOGUE_REGISTRY", Folder);
        }

        /// <summary>The one made in this folder, with the server there unless another address is given.</summary>
        public UpdateCatalogue(string folder, string serverUri)
        {
            Folder = folder;
            Database = Path.Combine(Folder, "Database", "Catalogue.dxb");
            ServerUri = serverUri ?? new Uri(Path.Combine(Folder, "Server") + "/").AbsoluteUri;
        }

        public string Folder { get; private set; }

        public string Database { get; private set; }

        /// <summary>The address of the update server's folder, ending in a slash.</summary>
        public string ServerUri { get; private set; }

        public Catalogue Catalogue { get; private set; }

        /// <summary>Where the recording updater writes its path and arguments, one a line; an -xml file goes beside as .xml.</summary>
        public string UpdaterRecord
        {
            get { return Path.Combine(Folder, "updater.args"); }
        }

        /// <summary>
        /// A copy of the catalogue's program folder (built with the tests), whose updater is a recording
        /// stand-in, for a catalogue process of its own.
        /// </summary>
        public string CopyOfTheCatalogue()
        {
            var tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            string built = Path.Combine(tests.FullName, "../../../../001_StandardCatalogue/bin", tests.Parent.Name, tests.Name);
            string bin = Path.Combine(Folder, "bin");
            Directory.CreateDirectory(Path.Combine(bin, "Updater"));
            foreach (string file in Directory.GetFiles(built))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            }
            string updater = Path.Combine(bin, "Updater", "CatalogueUpdater.exe");
            File.WriteAllText(updater, "#!/bin/sh\nfor a in \"$0\" \"$@\"; do printf '%s\\n' \"$a\"; done > \"" + UpdaterRecord + ".part\"\n"
                + "if [ \"$1\" = \"-xml\" ]; then cp \"$2\" \"" + UpdaterRecord + ".xml\"; fi\nmv \"" + UpdaterRecord + ".part\" \"" + UpdaterRecord + "\"\n");
            Process.Start("chmod", "+x \"" + updater + "\"").WaitForExit();
            return bin;
        }

        /// <summary>
        /// Puts CatalogueDriver.exe beside the copy of the catalogue: a program that runs
        /// CatalogueDriver.Main of these tests, so that the catalogue it shows finds the updater where it
        /// looks for it, beside the running program.
        /// </summary>
        public static void WriteDriver(string bin)
        {
            foreach (Assembly assembly in new[] { typeof(UpdateCatalogue).Assembly, typeof(Assert).Assembly, typeof(FactAttribute).Assembly })
            {
                File.Copy(assembly.Location, Path.Combine(bin, Path.GetFileName(assembly.Location)));
            }
            var name = new AssemblyName("CatalogueDriver");
            AssemblyBuilder driver = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, bin);
            TypeBuilder program = driver.DefineDynamicModule(name.Name, name.Name + ".exe").DefineType("Program", TypeAttributes.Public);
            MethodBuilder main = program.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(string[]) });
            main.SetCustomAttribute(new CustomAttributeBuilder(typeof(STAThreadAttribute).GetConstructor(Type.EmptyTypes), new object[0]));
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(CatalogueDriver).GetMethod("Main"));
            il.Emit(OpCodes.Ret);
            program.CreateType();
            driver.SetEntryPoint(main);
            driver.Save(name.Name + ".exe");
        }

        public void Show()
        {
            var shown = new ManualResetEventSlim();
            Exception failure = null;
            _thread = new Thread(() =>
            {
                try
                {
                    Catalogue = new Catalogue(2057, 2057);
                    var dialogs = new System.Windows.Forms.Timer { Interval = 200 };
                    dialogs.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList().ForEach(form => form.DialogResult = DialogResult.Cancel);
                    dialogs.Start();
                    Catalogue.Shown += (sender, e) => shown.Set();
                    Application.Run(Catalogue);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(90)), "The catalogue window did not show. " + failure);
        }

        public T Do<T>(Func<T> work)
        {
            return (T)Catalogue.Invoke(work);
        }

        public T Control<T>(string name) where T : Control
        {
            return Do(() => (T)Catalogue.Controls.Find(name, true).Single());
        }

        /// <summary>
        /// Waits until the update badge shows and the update list holds the database's update with its
        /// Download link; false when that has not come within 10 s.
        /// </summary>
        public bool UpdateListed()
        {
            PictureBox badge = Control<PictureBox>("pbNewUpdate");
            DataGridView grid = Control<DataGridView>("dgvUpdate");
            return WaitFor(() => Do(() => badge.Visible && grid.Rows[0].Cells.Count == 7 && grid.Rows[0].Cells[4] is DataGridViewLinkCell && Equals(grid.Rows[0].Cells[2].Value, true)));
        }

        /// <summary>Raises the control's event as a click does, through its protected On... method.</summary>
        public void Click(string control, string onEvent, Func<Control, EventArgs> arguments)
        {
            Do(() =>
            {
                Control target = Catalogue.Controls.Find(control, true).Single();
                return target.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { arguments(target) });
            });
        }

        /// <summary>Waits for the recording updater and returns its command line, its own path first.</summary>
        public string[] UpdaterArguments()
        {
            Assert.True(WaitFor(() => File.Exists(UpdaterRecord)), "The updater was not started.");
            string[] arguments = File.ReadAllLines(UpdaterRecord);
            File.Delete(UpdaterRecord);
            return arguments;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        private static void Write<T>(string path, T value)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }

        public void Dispose()
        {
            if (_thread != null)
            {
                Do(() => { Catalogue.Close(); return 0; });
                _thread.Join(TimeSpan.FromSeconds(30));
            }
        }
    }

    /// <summary>
    /// The program of CatalogueDriver.exe (UpdateCatalogue.WriteDriver), started with the folder and
    /// the server address of an UpdateCatalogue: shows the catalogue, clicks the update list's Download
    /// link, the database link, the catalogue link and Update all, each once the updater started by the
    /// click before has recorded, and keeps the records as updater.args.1 to .4, then closes.
    /// </summary>
    public static class CatalogueDriver
    {
        public static void Main(string[] arguments)
        {
            using (var catalogue = new UpdateCatalogue(arguments[0], arguments[1]))
            {
                catalogue.Show();
                Assert.True(catalogue.UpdateListed(), "The update was not listed.");
                Func<Control, EventArgs> link = label => new LinkLabelLinkClickedEventArgs(((LinkLabel)label).Links[0]);
                catalogue.Click("dgvUpdate", "OnCellContentClick", grid => new DataGridViewCellEventArgs(4, 0));
                File.WriteAllLines(catalogue.UpdaterRecord + ".1", catalogue.UpdaterArguments());
                catalogue.Click("lblDatabaseUpdateLink", "OnLinkClicked", link);
                File.WriteAllLines(catalogue.UpdaterRecord + ".2", catalogue.UpdaterArguments());
                catalogue.Click("lblCatalogueUpdateLink", "OnLinkClicked", link);
                File.WriteAllLines(catalogue.UpdaterRecord + ".3", catalogue.UpdaterArguments());
                catalogue.Click("lblUpdateAll", "OnLinkClicked", link);
                File.WriteAllLines(catalogue.UpdaterRecord + ".4", catalogue.UpdaterArguments());
            }
        }
    }
}
