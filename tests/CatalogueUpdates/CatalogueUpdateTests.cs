/*
 * Tests the update side of the catalogue: what the update tab lists, what each update link and the
 * XML route hand to the updater, closing when the host program ends, and the update files the
 * server serves. UpdateCatalogue prepares a catalogue against a server holding a given release and
 * database update date, reachable or not. Tests that need a catalogue in a process of its own copy
 * its binaries and start them under mono, sometimes with a driver or a culture satellite written
 * beside them. The last test reads the server's files directly with both the catalogue's
 * deserializer and a plain XmlSerializer.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dial.Catalogues.Update;
using Dial.Catalogues.Updater.Data;
using Dial.IO;
using StandardCatalogue;
using Xunit;

namespace Tests.CatalogueUpdates
{
    /// <summary>
    /// The catalogue's update check, its start of the updater and its closing with the
    /// host program. In the collection of the other catalogue window tests, as they share the
    /// registry setting and the host program's process name.
    /// </summary>
    [Collection("Catalogue window")]
    public class CatalogueUpdateTests
    {
        // Newer than any program version, also the test host's, which is the program in this process.
        private const string NewerRelease = "9999.0";

        [Theory]
        [InlineData(NewerRelease, 2030, true, true)]
        [InlineData("0.0", 2000, true, false)]
        [InlineData(NewerRelease, 2030, false, false)]
        public void TheUpdateTabListsWhatTheServerHoldsNewerWithItsSizeAndTheBadgeShowsIt(string release, int databaseUpdateYear, bool reachable, bool listed)
        {
            // Each row gives the served release, the year of the served database update and
            // whether the server can be reached.
            using (var catalogue = new UpdateCatalogue(release, new DateTime(databaseUpdateYear, 1, 1), reachable))
            {
                catalogue.Show();

                // Only the first row lists an update: the second offers nothing newer and the
                // third cannot reach the server.
                Assert.Equal(listed, catalogue.UpdateListed());
                object[] row = catalogue.Do(() => catalogue.Control<DataGridView>("dgvUpdate").Rows[0].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray());
                // Cells 3 to 5 hold the check, the size 3L and the download text; with nothing
                // listed they read false and two dashes.
                Assert.Equal(listed ? new object[] { true, 3L, "Download" } : new object[] { false, "-", "-" }, row.Skip(2).Take(3));
                Assert.Equal(7, row.Length);
                // The window stays visible whatever the check found, including an unreachable
                // server.
                Assert.True(catalogue.Do(() => catalogue.Catalogue.Visible));
            }
        }

        [Fact]
        public void EachLinkStartsTheUpdaterWithWhatTheUpdaterReadsBack()
        {
            // The catalogue starts the updater beside the running program, which in this process is the
            // test host: CatalogueDriver (in a process of its own beside a copy of the catalogue) clicks.
            using (var catalogue = new UpdateCatalogue(NewerRelease, new DateTime(2030, 1, 1), true))
            {
                // The updater is started beside the running program, so a separate copy is needed
                // for the link clicks to start it beside the driver.
                string bin = catalogue.CopyOfTheCatalogue();
                UpdateCatalogue.WriteDriver(bin);
                // The driver gets the catalogue folder and the server address; standard error is
                // captured to explain a failure.
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "CatalogueDriver.exe") + "\" \"" + catalogue.Folder + "\" " + catalogue.ServerUri) { UseShellExecute = false, RedirectStandardError = true };
                Process driver = Process.Start(start);
                string errors = driver.StandardError.ReadToEnd();
                // Reading standard error to its end comes first, then a two-minute bound on the
                // exit, which must be code 0.
                Assert.True(driver.WaitForExit(120000) && driver.ExitCode == 0, errors);

                // Per-machine folder under common application data, expected to hold the updates
                // and logs of link-started updates.
                string updates = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DIALux PlugIns", "ExampleLighting");
                string index = catalogue.ServerUri + "CatalogueUpdateIndex.xml";
                // Records 1 to 3 come from the three links, each parsed from the updater's command
                // line into exactly one UpdateData.
                UpdateData[] fromLinks = new[] { 1, 2, 3 }.Select(n => CommandLineDataParser.Parse(File.ReadAllLines(catalogue.UpdaterRecord + "." + n)).Single()).ToArray();
                foreach (UpdateData data in fromLinks)
                {
                    // All three links carry the same settings: the driver as program, startup
                    // arguments 2057 2057, three retries, no downloader class name.
                    Assert.Equal(new object[] { Path.Combine(bin, "CatalogueDriver.exe"), "2057 2057", Path.GetDirectoryName(catalogue.Database) + "\\Catalogue.dxb", Path.Combine(updates, "Updates"), catalogue.ServerUri + "ReleaseInformation.xml", 3, false, true, true, Path.Combine(updates, "Logs", "UpdateErrors.log"), true, 4000, null },
                                 new object[] { data.CatalogueExecutableFilename, data.CatalogueStartupArguments, data.CatalogueDatabaseLocation, data.CatalogueUpdateLocation, data.CatalogueUpdateInformationUrl, data.NumberOfDownloadRetries, data.SuppressUserRequestMessages, data.DeleteDownloadsAfterUpdate, data.DeleteBackupsAfterUpdate, data.ErrorLogFileName, data.CloseUpdaterAutomatically, data.DelayTimeBeforeUpdaterIsClosed, data.DownloaderClassName });
                }
                // The first two links carry the index address; the third carries none, which makes
                // the updater update the program instead.
                Assert.Equal(index, fromLinks[0].CatalogueDatabaseUpdateIndexUrl);
                Assert.Equal(index, fromLinks[1].CatalogueDatabaseUpdateIndexUrl);
                // No index address: the updater updates the program.
                Assert.False(Uri.IsWellFormedUriString(fromLinks[2].CatalogueDatabaseUpdateIndexUrl, UriKind.Absolute));

                // Record 4 starts the updater with -xml and a temp file that no longer exists
                // afterwards, so the copy kept beside the record is read instead.
                string updateXml = Path.Combine(Path.GetTempPath(), "ExampleLighting_UpdateInfo.xml");
                Assert.Equal(new[] { "-xml", updateXml }, File.ReadAllLines(catalogue.UpdaterRecord + ".4").Skip(1));
                Assert.False(File.Exists(updateXml));
                UpdateData all = XmlUpdateDataParser.Parse(catalogue.UpdaterRecord + ".xml").Single();
                // The XML route names the real catalogue executable with its folder and server as
                // arguments, the database's own Update folder, a label ending in a space and the
                // Urlmon downloader.
                Assert.Equal(new object[] { Path.Combine(bin, "StandardCatalogue.exe"), catalogue.Folder + " \"" + catalogue.ServerUri + "\"", catalogue.Database, Path.Combine(Path.GetDirectoryName(catalogue.Database), "Update"), catalogue.ServerUri + "ReleaseInformation.xml", index, "ExampleLighting ", true, 4000, "UrlmonDownloader" },
                             new object[] { all.CatalogueExecutableFilename, all.CatalogueStartupArguments, all.CatalogueDatabaseLocation, all.CatalogueUpdateLocation, all.CatalogueUpdateInformationUrl, all.CatalogueDatabaseUpdateIndexUrl, all.CatalogueUpdateLabel, all.SuppressUserRequestMessages, all.DelayTimeBeforeUpdaterIsClosed, all.DownloaderClassName });
            }
        }

        [Fact]
        public void WhenNotStandAloneTheCatalogueClosesWhenTheHostProgramEnds()
        {
            // The shipped resource says stand-alone. A copy of the catalogue gets a culture satellite
            // saying constBoolIsStandAlone=false for en-GB, the culture it is started in, so that its
            // constructor picks CloseApplicationCallUp; the host stand-in is a copy of sleep named DIALux.
            using (var setting = new UpdateCatalogue("0.0", new DateTime(2000, 1, 1), true))
            {
                string bin = setting.CopyOfTheCatalogue();
                WriteStandAloneFalseSatellite(bin);
                // A copy of sleep under the host program's process name keeps running for 120
                // seconds as the host.
                File.Copy("/bin/sleep", Path.Combine(setting.Folder, "DIALux"));
                // chmod makes the copy executable before it is started.
                Process.Start("chmod", "+x \"" + Path.Combine(setting.Folder, "DIALux") + "\"").WaitForExit();

                Process host = Process.Start(new ProcessStartInfo(Path.Combine(setting.Folder, "DIALux"), "120") { UseShellExecute = false });
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "StandardCatalogue.exe") + "\" 2057 2057") { UseShellExecute = false };
                // LANG and LC_ALL both select en-GB, so the catalogue loads the satellite written
                // above.
                start.EnvironmentVariables["LANG"] = start.EnvironmentVariables["LC_ALL"] = "en_GB.UTF-8";
                Process catalogue = Process.Start(start);
                try
                {
                    // For twenty seconds the catalogue must stay open beside the running host.
                    Assert.False(catalogue.WaitForExit(20000), "The catalogue closed while the host program ran.");
                    host.Kill();
                    // Once the host is killed, the catalogue must end within a minute.
                    Assert.True(catalogue.WaitForExit(60000), "The catalogue stayed open after the host program ended.");
                    Assert.Equal(0, catalogue.ExitCode);
                }
                finally
                {
                    // Kills whatever still runs, so a failed assertion leaves no process behind.
                    foreach (Process process in new[] { host, catalogue }.Where(x => !x.HasExited))
                    {
                        process.Kill();
                    }
                }
            }
        }

        [Fact]
        public void TheServerStandInIsXmlThatTheCatalogueAndTheUpdaterBothReadWithANewerDatabaseOfItsTrueSize()
        {
            // The server's files lie four folders above the test output folder.
            string server = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/UpdateServer"));
            byte[] index = File.ReadAllBytes(Path.Combine(server, "CatalogueUpdateIndex.xml"));
            var read = (CatalogueDatabaseUpdateIndex)DataStreamUtilities.Deserialize(index);
            // The same bytes are read once by the catalogue's deserializer and once by a plain
            // XmlSerializer, as the updater reads them; both must agree.
            var readByTheUpdater = (CatalogueDatabaseUpdateIndex)new XmlSerializer(typeof(CatalogueDatabaseUpdateIndex)).Deserialize(new MemoryStream(index));

            // For release 1.0 at the current time, exactly one update file applies.
            CatalogueUpdateFile package = read.RelevantUpdates("1.0", DateTime.UtcNow.Ticks).UpdateFiles.Single();
            Assert.Equal(readByTheUpdater.Updates.Single().UpdateFiles.Single().OriginFileSize, package.OriginFileSize);
            // The size stated in the index equals the length of the file on disk that it points
            // to.
            Assert.Equal(new FileInfo(Path.Combine(server, package.OriginUri)).Length, package.OriginFileSize);
            var release = (CatalogueUpdateReleaseInformation)DataStreamUtilities.Deserialize(File.ReadAllBytes(Path.Combine(server, "ReleaseInformation.xml")));
            // The served release must be newer than this build's catalogue assembly, so an update
            // is offered.
            Assert.True(new Version(release.Version) > typeof(Catalogue).Assembly.GetName().Version);
            Assert.Equal(new FileInfo(Path.Combine(server, release.UpdateFiles.Single().OriginUri)).Length, release.UpdateFiles.Single().OriginFileSize);
            // Text that is not XML and XML with an unknown root both fail with
            // SerializationException.
            Assert.Throws<SerializationException>(() => DataStreamUtilities.Deserialize(Encoding.UTF8.GetBytes("no XML")));
            Assert.Throws<SerializationException>(() => DataStreamUtilities.Deserialize(Encoding.UTF8.GetBytes("<Unknown />")));
        }

        private static void WriteStandAloneFalseSatellite(string bin)
        {
            // The satellite's name, culture and version follow the main assembly, so the resource
            // manager takes it for en-GB.
            var name = new AssemblyName("StandardCatalogue.resources") { CultureInfo = new CultureInfo("en-GB"), Version = typeof(Catalogue).Assembly.GetName().Version };
            string folder = Path.Combine(bin, "en-GB");
            Directory.CreateDirectory(folder);
            // Save access lets the dynamic assembly be written into the culture folder.
            AssemblyBuilder satellite = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = satellite.DefineDynamicModule(name.Name, name.Name + ".dll");
            // The stream is named after the main resources plus the culture and holds only
            // constBoolIsStandAlone as false; every other value still falls back to the neutral
            // resources.
            module.DefineResource("StandardCatalogue.CatalogueResource.en-GB.resources", string.Empty, ResourceAttributes.Public).AddResource("constBoolIsStandAlone", "false");
            satellite.Save(name.Name + ".dll");
        }
    }
}
