/*
 * End-to-end and parser tests for the catalogue updater, each test working in its own new
 * temporary folder. The end-to-end tests write a shell script in place of the catalogue executable
 * that records how it was started. They run UpdateRunner either with positional arguments or with
 * an -xml file, then check the database files, the update folder, the collected status messages,
 * the log and the recorded catalogue starts. Server-side files are read from a stubs/UpdateServer
 * folder found by walking up from the test binaries. The remaining tests call
 * CommandLineDataParser, XmlUpdateDataParser and RelevantUpdates directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Dial.Catalogues.Update;
using Dial.Catalogues.Updater;
using Dial.Catalogues.Updater.Data;
using Dial.Catalogues.Updater.Properties;
using Dial.Catalogues.Updater.Xml;
using Xunit;

namespace Tests.Updater
{
    public class UpdaterTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the new GUID gives each test a separate
        /// folder and the tests cannot see each other's files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "UpdaterTests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled through ShowStatus in Run, so tests can assert on the last message or on the
        /// whole sequence.
        /// </summary>
        private readonly List<string> _status = new List<string>();

        public UpdaterTests()
        {
            Directory.CreateDirectory(this._folder);
        }

        private string PathOf(string name)
        {
            return Path.Combine(this._folder, name);
        }

        /// <summary>
        /// The update server stand-in in stubs/UpdateServer.
        /// </summary>
        private static string ServerFolder()
        {
            // Walks up one parent at a time from the base directory until a folder containing
            // stubs/UpdateServer is reached.
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "stubs", "UpdateServer")))
            {
                folder = folder.Parent;
            }
            return Path.Combine(folder.FullName, "stubs", "UpdateServer");
        }

        /// <summary>
        /// A catalogue stand-in that writes its arguments into started.txt.
        /// </summary>
        private string CatalogueStandIn()
        {
            string script = this.PathOf("catalogue.sh");
            // The script appends all its arguments, joined by $*, as one line of started.txt, so
            // each start adds exactly one line.
            File.WriteAllText(script, "#!/bin/sh\necho \"$*\" >> '" + this.PathOf("started.txt") + "'\n");
            // Waits for chmod so the script is executable before the updater tries to start it;
            // this needs a Unix-like system with sh.
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            return script;
        }

        private string[] StartedCatalogue()
        {
            // Polls for up to 50 × 100 ms = 5 s for the first start, then waits 200 ms more so a
            // second start would also have written its line.
            for (int i = 0; i < 50 && !File.Exists(this.PathOf("started.txt")); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(200);
            // An empty array means the catalogue was never started; in that case the call takes
            // the full 5.2 s.
            return File.Exists(this.PathOf("started.txt")) ? File.ReadAllLines(this.PathOf("started.txt")) : new string[0];
        }

        private IList<UpdateData> Run(params string[] arguments)
        {
            var runner = new UpdateRunner { ShowStatus = this._status.Add };
            // Element 0 is a program name, because the command-line parser ignores index 0 and
            // reads values from index 1 on.
            return runner.Run(new[] { "CatalogueUpdater.exe" }.Concat(arguments).ToArray());
        }

        private string[] Arguments(string catalogue, string database, string indexUrl, string deleteBackups)
        {
            // The trailing slash keeps the last folder in the URI, so appending
            // ReleaseInformation.xml yields a file URI inside the server folder.
            string server = new Uri(ServerFolder() + "/").AbsoluteUri;
            // Positions after the added program name: 1 catalogue, 2 startup arguments, 3
            // database, 4 update folder, 5 release information URL, 6 index URL, 8 retries (3), 9
            // suppress messages, 10 delete downloads, 11 delete backups, 12 log, 13 close
            // automatically, 14 delay (500), 15 downloader class name.
            return new[] { catalogue, "2057 2057", database, this.PathOf("Updates"), server + "ReleaseInformation.xml", indexUrl, "", "3", "1", "1", deleteBackups, this.PathOf("log.txt"), "1", "500", "UrlmonDownloader" };
        }

        [Fact]
        public void ReplacesTheDatabaseDeletesDownloadsKeepsTheBackupAndRestartsTheCatalogue()
        {
            string database = this.PathOf("Catalogue.dxb");
            File.WriteAllText(database, "old database");
            string indexUrl = new Uri(Path.Combine(ServerFolder(), "CatalogueUpdateIndex.xml")).AbsoluteUri;

            // Passing "0" for deleting backups keeps the .bak file, while downloads are deleted
            // because position 10 is "1".
            IList<UpdateData> updates = this.Run(this.Arguments(this.CatalogueStandIn(), database, indexUrl, "0"));

            Assert.True(updates.Single().CloseUpdaterAutomatically);
            Assert.Equal(File.ReadAllBytes(Path.Combine(ServerFolder(), "Catalogue.dxb")), File.ReadAllBytes(database));
            Assert.Equal(new[] { "Catalogue.dxb.bak" }, Directory.GetFiles(this.PathOf("Updates")).Select(Path.GetFileName));
            Assert.Equal("old database", File.ReadAllText(this.PathOf("Updates/Catalogue.dxb.bak")));
            Assert.Equal(Resources.StatusCatalogueUpdated, this._status.Last());
            // The startup arguments reach the script as one line, and a single line shows the
            // catalogue was started exactly once.
            Assert.Equal(new[] { "2057 2057" }, this.StartedCatalogue());
        }

        [Fact]
        public void TheProgramUpdateDownloadsAndStartsTheSetup()
        {
            string database = this.PathOf("Catalogue.dxb");
            File.WriteAllText(database, "database");

            // The index URL is the literal text null; the test expects the run to end at the
            // setup-started status instead of a database update.
            this.Run(this.Arguments(this.CatalogueStandIn(), database, "null", "0"));

            Assert.Equal(Resources.StatusSetupStarted, this._status.Last());
            // The setup log may appear only after Run returns, so it is polled for up to 10 s.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(this.PathOf("Updates/CatalogueSetup.log")), 10000));
        }

        [Fact]
        public void UpdatesEveryDatabaseOfTheUpdateXmlAndRestartsTheCatalogueOnce()
        {
            var databases = new[] { "a", "b" }.Select(name =>
                {
                    Directory.CreateDirectory(this.PathOf(name));
                    File.WriteAllText(this.PathOf(name + "/Catalogue.dxb"), "old " + name);
                    File.WriteAllText(this.PathOf(name + "/New.dxb"), "new " + name);
                    // OriginFileSize 5 matches the five bytes of "new a" or "new b"; the relative
                    // OriginUri New.dxb sits next to Index.xml, and the test expects its content
                    // to replace Catalogue.dxb.
                    var index = new CatalogueDatabaseUpdateIndex { Updates = new[] { new CatalogueDatabaseUpdateInformation { DatabaseDate = new DateTime(2030, 1, 1), MinimumProductVersion = "1.0", UpdateFiles = new[] { new CatalogueUpdateFile { OriginUri = "New.dxb", OriginFileSize = 5, FileName = "Catalogue.dxb" } } } } };
                    using (var stream = File.Create(this.PathOf(name + "/Index.xml")))
                    {
                        new XmlSerializer(typeof(CatalogueDatabaseUpdateIndex)).Serialize(stream, index);
                    }
                    return new DatabaseUpdateInformation { DatabasePath = this.PathOf(name + "/Catalogue.dxb"), UpdateFolderPath = this.PathOf(name + "/Update"), UpdateLabel = name, CatalogueDatabaseUpdateIndexUrl = new Uri(this.PathOf(name + "/Index.xml")).AbsoluteUri };
                }).ToList();
            // Both databases share one catalogue path and startup arguments, so a single restart
            // with "1031 1031" is expected after both updates.
            var information = new UpdateInformation { CatalogueExecutablePath = this.CatalogueStandIn(), CatalogueStartupArguments = "1031 1031", CatalogueUpdateInformationUrl = "file:///unused/ReleaseInformation.xml", DatabaseUpdateInformation = databases, ErrorLogPath = this.PathOf("log.txt") };
            new UpdateXmlBuilder(information).Create(this.PathOf("Update.xml"));

            // One UpdateData is returned per database entry written by UpdateXmlBuilder.
            Assert.Equal(2, this.Run("-xml", this.PathOf("Update.xml")).Count);

            Assert.Equal("new a", File.ReadAllText(this.PathOf("a/Catalogue.dxb")));
            Assert.Equal("new b", File.ReadAllText(this.PathOf("b/Catalogue.dxb")));
            Assert.Empty(Directory.GetFiles(this.PathOf("a/Update")));
            Assert.Equal(new[] { "1031 1031" }, this.StartedCatalogue());
        }

        [Fact]
        public void MissingArgumentsGiveTheStatusAndALogEntry()
        {
            // The database location at position 3 is empty, which makes the arguments invalid; the
            // log path at position 12 is still read, because the entry is written there.
            Assert.Empty(this.Run(this.CatalogueStandIn(), "2057 2057", "", "up", "info", "index", "", "3", "1", "1", "1", this.PathOf("log.txt")));

            Assert.Equal(new[] { Resources.StatusInvalidArgument }, this._status);
            Assert.Contains(Resources.StatusInvalidArgument, File.ReadAllText(this.PathOf("log.txt")));
        }

        [Fact]
        public void AnUnreachableIndexIsTriedThreeTimesThenReportedAndTheDatabaseStays()
        {
            string database = this.PathOf("Catalogue.dxb");
            File.WriteAllText(database, "old database");

            // Nothing listens on this loopback port, so every download try fails; three retries
            // come from position 8.
            this.Run(this.Arguments(this.CatalogueStandIn(), database, "http://127.0.0.1:1/CatalogueUpdateIndex.xml", "1"));

            Assert.Equal(Resources.StatusErrorOccured, this._status.Last());
            Assert.Equal("old database", File.ReadAllText(database));
            string[] log = File.ReadAllLines(this.PathOf("log.txt"));
            // Three log lines show that each try is logged exactly once before the final error.
            Assert.Equal(3, log.Length);
            Assert.Contains("Download try 2 of 3 failed", log[1]);
            Assert.Empty(this.StartedCatalogue());
        }

        [Fact]
        public void CommandLineArgumentsArePositionalWithDefaultsForTheMissingOnes()
        {
            // The layout the catalogue writes (GetUpdaterParameters) stops at index 14.
            UpdateData data = CommandLineDataParser.Parse(new[] { "", "cat.exe", "2057 2057", "db.dxb", "up", "info", "index", "", "3", "0", "1", "1", "log.txt", "1", "x" }).Single();
            // The shown layout stops at index 14, so the downloader class name is null; the
            // non-numeric "x" for the delay gives 4000, and "0" at index 9 leaves messages
            // unsuppressed.
            Assert.Equal(new object[] { "cat.exe", "2057 2057", "db.dxb", "up", "info", "index", 3, false, true, true, "log.txt", true, 4000, null },
                         new object[] { data.CatalogueExecutableFilename, data.CatalogueStartupArguments, data.CatalogueDatabaseLocation, data.CatalogueUpdateLocation, data.CatalogueUpdateInformationUrl, data.CatalogueDatabaseUpdateIndexUrl, data.NumberOfDownloadRetries, data.SuppressUserRequestMessages, data.DeleteDownloadsAfterUpdate, data.DeleteBackupsAfterUpdate, data.ErrorLogFileName, data.CloseUpdaterAutomatically, data.DelayTimeBeforeUpdaterIsClosed, data.DownloaderClassName });

            // Seven elements, index 0 to 6, is the shortest accepted input; missing numbers become
            // 0 and the missing log file name becomes null.
            UpdateData shortest = CommandLineDataParser.Parse(new[] { "", "cat.exe", "", "db.dxb", "up", "info", "index" }).Single();
            Assert.Equal(0, shortest.NumberOfDownloadRetries);
            Assert.Equal(0, shortest.DelayTimeBeforeUpdaterIsClosed);
            Assert.Null(shortest.ErrorLogFileName);
            // Six elements, ending at the release information URL, throw ArgumentException.
            Assert.Throws<ArgumentException>(() => CommandLineDataParser.Parse(new[] { "", "cat.exe", "", "db.dxb", "up", "info" }));
        }

        [Fact]
        public void OnlyOneIsATrueFlag()
        {
            var parser = new CommandLineDataParser(new[] { "", "1", "2", "true", "yes", "", " 1" });
            // Index 1 ("1") and index 6 (" 1", leading space ignored) are true; "2", "true",
            // "yes", the empty string and index 7 past the end are all false.
            Assert.Equal(new[] { true, false, false, false, false, true, false }, Enumerable.Range(1, 7).Select(parser.ParseBoolArgument));
        }

        [Fact]
        public void XmlValuesFallBackToTheSharedValues()
        {
            File.WriteAllText(this.PathOf("Update.xml"),
                "<Update><UpdateData><CatalogueDatabaseLocation>a.dxb</CatalogueDatabaseLocation><NumberOfDownloadRetries>5</NumberOfDownloadRetries></UpdateData>" +
                "<UpdateData><CatalogueDatabaseLocation>b.dxb</CatalogueDatabaseLocation><NumberOfDownloadRetries> </NumberOfDownloadRetries><SuppressUserRequestMessages>true</SuppressUserRequestMessages></UpdateData>" +
                "<NumberOfDownloadRetries>3</NumberOfDownloadRetries><DelayTimeBeforeUpdaterIsClosed>4000</DelayTimeBeforeUpdaterIsClosed><SuppressUserRequestMessages>1</SuppressUserRequestMessages></Update>");

            IList<UpdateData> updates = XmlUpdateDataParser.Parse(this.PathOf("Update.xml"));

            // The second entry's whitespace-only retry count falls back to the shared 3, while the
            // first entry's own 5 wins.
            Assert.Equal(new[] { 5, 3 }, updates.Select(x => x.NumberOfDownloadRetries));
            // The first entry has no suppress value and takes the shared "1", so it is true; the
            // second's own "true" is not "1", so it is false.
            Assert.Equal(new[] { true, false }, updates.Select(x => x.SuppressUserRequestMessages));
            Assert.All(updates, x => Assert.Equal(4000, x.DelayTimeBeforeUpdaterIsClosed));
            // With no label in the file, every entry gets a single space as its label.
            Assert.All(updates, x => Assert.Equal(" ", x.CatalogueUpdateLabel));
        }

        [Fact]
        public void RelevantUpdatesIsTheNewestUpdateNewerThanTheDatabaseThatTheVersionReads()
        {
            var index = new CatalogueDatabaseUpdateIndex { Updates = new[] { new DateTime(2030, 1, 1), new DateTime(2031, 1, 1) }.Select((date, i) => new CatalogueDatabaseUpdateInformation { DatabaseDate = date, MinimumProductVersion = i == 0 ? "1.0" : "2.0" }).ToArray() };
            Assert.Equal(2031, index.RelevantUpdates("2.0.0.0", 0).DatabaseDate.Year);
            // "1.5" is below the 2.0 minimum, which leaves only the 2030 update.
            Assert.Equal(2030, index.RelevantUpdates("1.5", 0).DatabaseDate.Year);
            // A database already dated 2031 gives null, so an update must be strictly newer than
            // the database.
            Assert.Null(index.RelevantUpdates("2.0", new DateTime(2031, 1, 1).Ticks));
        }
    }
}
