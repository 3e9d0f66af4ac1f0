/*
 * Drives catalogue updates: Run parses the arguments into UpdateData items, and Update validates
 * each one, creates its downloader by class name and then updates either the database or the
 * program. An absolute index URL selects the database path: it downloads an index and the files of
 * the relevant update, asks for confirmation, backs up and replaces the database and copies the
 * other files beside it. Any other index URL selects the program path: it downloads release
 * information and its files, then starts the first file as setup. Download performs every
 * transfer, with retries, and Ask asks every question; errors go to ShowStatus, ShowProgress and
 * the item's error log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dial.Catalogues.Update;
using Dial.Catalogues.Updater.Data;
using Dial.Catalogues.Updater.Download;
using Dial.Catalogues.Updater.Properties;
using Dial.WindowsProcessing;

namespace Dial.Catalogues.Updater
{
    /// <summary>
    /// Runs the updates that the arguments describe. The form shows what it reports; without the
    /// form it runs headless as long as SuppressUserRequestMessages is set.
    /// </summary>
    internal class UpdateRunner
    {
        /// <summary>
        /// Type.GetType cannot resolve a name without its namespace, so CreateDownloader finds this
        /// one by searching this assembly's types.
        /// </summary>
        private const string DefaultDownloaderClassName = "UrlmonDownloader";

        /// <summary>
        /// Empty delegates let the runner report with no form attached; a caller replaces them.
        /// </summary>
        public Action<string> ShowStatus = delegate { };

        /// <summary>
        /// The progress text and the percentage done, negative to leave the percentage as it is.
        /// </summary>
        public Action<string, int> ShowProgress = delegate { };

        /// <summary>
        /// Asks the user: title, text, buttons. Not called when SuppressUserRequestMessages is set.
        /// </summary>
        public Func<string, string, MessageBoxButtons, DialogResult> ShowMessage;

        /// <summary>
        /// Reads the arguments (index 0 is the program itself) in the layout of CommandLineDataParser
        /// or as -xml file, updates each UpdateData and restarts the catalogue when a database has been
        /// replaced. Returns the UpdateData read, none when the arguments are invalid.
        /// </summary>
        public IList<UpdateData> Run(string[] arguments)
        {
            IList<UpdateData> updates;
            try
            {
                // With "-xml" as the first argument after the program, the next element names an
                // XML file, e.g. {"upd.exe","-xml","u.xml"} reads u.xml; otherwise the whole array
                // goes to CommandLineDataParser.
                updates = arguments.Length > 2 && arguments[1] == "-xml" ? XmlUpdateDataParser.Parse(arguments[2]) : CommandLineDataParser.Parse(arguments);
            }
            catch (Exception e)
            {
                // No UpdateData exists to name a log file, so element 12 of the raw arguments is
                // used when present; with fewer arguments nothing is logged.
                this.ReportError(arguments.Length > 12 ? arguments[12] : null, Resources.StatusInvalidArgument, e);
                return new List<UpdateData>();
            }

            // Only the last item whose database was replaced is kept, so at most one catalogue is
            // restarted.
            UpdateData updatedCatalogue = null;
            foreach (UpdateData data in updates)
            {
                // Update catches its own exceptions, so a failing item does not stop the items
                // after it.
                if (this.Update(data))
                {
                    updatedCatalogue = data;
                }
            }

            if (updatedCatalogue != null)
            {
                Processing.StartProcess(updatedCatalogue.CatalogueExecutableFilename, ProcessWindowStyle.Normal, updatedCatalogue.CatalogueStartupArguments, false);
            }
            return updates;
        }

        /// <summary>
        /// Returns true when the database has been replaced.
        /// </summary>
        private bool Update(UpdateData data)
        {
            try
            {
                // A failed validation skips the item before any directory is created.
                data.Validate();
            }
            catch (Exception e)
            {
                this.ReportError(data.ErrorLogFileName, Resources.StatusInvalidArgument, e);
                return false;
            }

            try
            {
                this.ShowStatus(Resources.StatusStartingUpdate);
                // The index, the update files, the release file and the backup all go here; an
                // existing directory is left as it is.
                Directory.CreateDirectory(data.CatalogueUpdateLocation);
                IDownloader downloader = CreateDownloader(data.DownloaderClassName);

                // The catalogue passes no absolute index URI when the program itself is to be updated.
                Uri indexUri;
                if (!Uri.TryCreate(data.CatalogueDatabaseUpdateIndexUrl, UriKind.Absolute, out indexUri))
                {
                    // Program updates never count as a replaced database, so they never trigger
                    // the restart in Run.
                    this.UpdateApplication(data, downloader);
                    return false;
                }
                return this.UpdateDatabase(data, downloader, indexUri);
            }
            catch (Exception e)
            {
                this.ReportError(data.ErrorLogFileName, Resources.StatusErrorOccured, e);
                return false;
            }
        }

        private bool UpdateDatabase(UpdateData data, IDownloader downloader, Uri indexUri)
        {
            // Declining here ends the item before anything is downloaded.
            if (!this.Ask(data, Resources.MessageBoxUpdateAvailableTitle, Resources.MessageBoxUpdateAvailableContent, MessageBoxButtons.YesNo, Resources.MessageBoxNewVersionAvailableContent))
            {
                this.ShowStatus(Resources.StatusDatabaseUpdateCancelled);
                return false;
            }

            this.ShowProgress(string.Format(Resources.LabelStartingDownloadingDataUpdateIndex, indexUri), 0);
            string indexFile = Path.Combine(data.CatalogueUpdateLocation, Path.GetFileName(indexUri.LocalPath));
            // Size 0 is passed because the index size is unknown, so the bar stays at 0 percent
            // while the text shows the kilobytes received.
            this.Download(data, downloader, indexUri, indexFile, received => string.Format(Resources.LabelDownloadingDataIndexProgress, 1, 1, received / 1024), 0);
            // A null result ends the item before any update file is downloaded.
            CatalogueDatabaseUpdateInformation update = Read<CatalogueDatabaseUpdateIndex>(indexFile).RelevantUpdates(string.Empty, 0);
            if (update == null)
            {
                this.ShowStatus(Resources.StatusUpdateAborted);
                return false;
            }

            this.ShowStatus(Resources.StatusDatabaseAvailable);
            // The index stays at position 0, so downloads[1] is the first update file and the
            // index is deleted with the other downloads.
            var downloads = new List<string> { indexFile };
            downloads.AddRange(this.DownloadFiles(data, downloader, indexUri, update.UpdateFiles));
            this.ShowStatus(Resources.StatusUpdareDownloadsComplete);

            if (!this.Ask(data, Resources.MessageBoxUpdaterReadyToUpdateDatabaseTitle, Resources.MessageBoxUpdaterReadyToUpdateDatabaseContent, MessageBoxButtons.OKCancel, Resources.LabelDownloadFinished))
            {
                this.ShowStatus(Resources.StatusDatabaseInstallationCancelled);
                return false;
            }
            if (!this.Ask(data, Resources.MessageBoxCloseDialuxTitle, Resources.MessageRequestToCloseDialux, MessageBoxButtons.OKCancel, Resources.MessageBoxCloseDialuxContent))
            {
                this.ShowStatus(Resources.StatusDialuxClosingRequestCancelled);
                return false;
            }

            // The first update file is the new database, the others are put beside it.
            this.ShowStatus(Resources.StatusStartingDatabaseUpdate);
            string database = data.CatalogueDatabaseLocation;
            // The backup takes the database's file name plus .bak and overwrites any earlier
            // backup.
            string backup = Path.Combine(data.CatalogueUpdateLocation, Path.GetFileName(database) + ".bak");
            if (File.Exists(database))
            {
                File.Copy(database, backup, true);
            }
            File.Copy(downloads[1], database, true);
            foreach (string file in downloads.Skip(2))
            {
                // Each further file goes into the database's directory under its own name,
                // overwriting any file of that name.
                File.Copy(file, Path.Combine(Path.GetDirectoryName(Path.GetFullPath(database)), Path.GetFileName(file)), true);
            }

            if (data.DeleteDownloadsAfterUpdate)
            {
                downloads.ForEach(File.Delete);
            }
            if (data.DeleteBackupsAfterUpdate)
            {
                // Reached only after the new database has been copied, so an earlier failure keeps
                // the backup.
                File.Delete(backup);
            }
            this.ShowStatus(Resources.StatusCatalogueUpdated);
            return true;
        }

        private void UpdateApplication(UpdateData data, IDownloader downloader)
        {
            // Unlike the index URL, this one must be absolute; otherwise the constructor throws
            // and Update logs the error.
            var releaseUri = new Uri(data.CatalogueUpdateInformationUrl);
            string releaseFile = Path.Combine(data.CatalogueUpdateLocation, Path.GetFileName(releaseUri.LocalPath));
            this.Download(data, downloader, releaseUri, releaseFile, received => string.Format(Resources.LabelDownloadingFileProgress, 1, received / 1024), 0);
            var release = Read<CatalogueUpdateReleaseInformation>(releaseFile);

            if (!this.Ask(data, Resources.MessageBoxNewVersionAvailableTitle, Resources.MessageBoxNewVersionAvailableContent, MessageBoxButtons.OKCancel, Resources.MessageBoxNewVersionAvailableContent))
            {
                this.ShowStatus(Resources.StatusUpdateAborted);
                return;
            }

            List<string> setupFiles = this.DownloadFiles(data, downloader, releaseUri, release.UpdateFiles);
            this.ShowStatus(Resources.StatusUpdateDownloadedSuccesfully);

            if (!this.Ask(data, Resources.MessageBoxSetupDownloadedTitle, Resources.MessageBoxSetupDownloadedContent, MessageBoxButtons.YesNo, Resources.MessageBoxSetupDownloadedTitle))
            {
                this.ShowStatus(Resources.StatusInstallationCancelled);
                return;
            }
            this.ShowStatus(Resources.StatusSetupStarted);
            // Only the first downloaded file is started, with no arguments.
            Processing.StartProcess(setupFiles[0], ProcessWindowStyle.Normal, string.Empty, false);
        }

        /// <summary>
        /// Downloads the files into the update location; their URIs are relative to the file that lists them.
        /// </summary>
        private List<string> DownloadFiles(UpdateData data, IDownloader downloader, Uri listUri, CatalogueUpdateFile[] files)
        {
            var fileNames = new List<string>();
            for (int i = 0; i < files.Length; i++)
            {
                // A separate number is captured in each iteration, so each progress lambda shows
                // its own file's position.
                int number = i + 1;
                string fileName = Path.Combine(data.CatalogueUpdateLocation, files[i].FileName);
                // A relative OriginUri replaces the last path segment of listUri, as Uri(Uri,
                // string) resolves it.
                this.Download(data, downloader, new Uri(listUri, files[i].OriginUri), fileName, received => string.Format(Resources.LabelDownloadingProgress, number, files.Length, received / 1024), files[i].OriginFileSize);
                fileNames.Add(fileName);
            }
            // Set after the loop, even when files is empty.
            this.ShowProgress(Resources.LabelDownloadFinished, 100);
            return fileNames;
        }

        /// <summary>
        /// Tries up to NumberOfDownloadRetries times (at least once); each failed try but the last is logged.
        /// </summary>
        private void Download(UpdateData data, IDownloader downloader, Uri uri, string fileName, Func<long, string> progressText, long size)
        {
            // A retry count of zero or below still gives one try; with 3, the first two failures
            // are logged and retried and the third propagates.
            int tries = Math.Max(1, data.NumberOfDownloadRetries);
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    // Percent is received*100/size capped at 100, computed in long; e.g. 512000 of
                    // 1024000 bytes gives 50. Without a known size it stays 0.
                    downloader.Download(uri.AbsoluteUri, fileName, received => this.ShowProgress(progressText(received), size > 0 ? (int)Math.Min(100, received * 100 / size) : 0));
                    return;
                }
                catch (Exception e) when (attempt < tries)
                {
                    WriteLog(data.ErrorLogFileName, string.Format("Download try {0} of {1} failed: {2}", attempt, tries, e.Message));
                }
            }
        }

        private bool Ask(UpdateData data, string title, string question, MessageBoxButtons buttons, string information)
        {
            if (data.SuppressUserRequestMessages)
            {
                // Headless runs treat each question as accepted and show only the information
                // text, leaving the percentage unchanged.
                this.ShowProgress(information, -1);
                return true;
            }
            DialogResult answer = this.ShowMessage(title, question, buttons);
            // Only Yes and OK count as consent; No, Cancel or closing the box declines.
            return answer == DialogResult.Yes || answer == DialogResult.OK;
        }

        private void ReportError(string errorLogFileName, string status, Exception exception)
        {
            this.ShowStatus(status);
            this.ShowProgress(Resources.LabelError, 0);
            // The log line holds the status text and the exception's type name and message,
            // without a stack trace.
            WriteLog(errorLogFileName, status + " " + exception.GetType().Name + ": " + exception.Message);
        }

        private static void WriteLog(string errorLogFileName, string text)
        {
            // Without a log file name nothing is written; the status is still shown.
            if (!string.IsNullOrEmpty(errorLogFileName))
            {
                // Each line starts with the local time in the sortable "s" format.
                TextFileUtilities.WriteToTextFile(errorLogFileName, DateTime.Now.ToString("s") + " " + text);
            }
        }

        private static IDownloader CreateDownloader(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                className = DefaultDownloaderClassName;
            }
            // A full type name is tried first; otherwise this assembly is searched by short or
            // full name.
            Type type = Type.GetType(className) ?? typeof(IDownloader).Assembly.GetTypes().FirstOrDefault(x => x.Name == className || x.FullName == className);
            Guard.Against<ArgumentException>(type == null, "The downloader class has not been found: " + className);
            // The class needs a public parameterless constructor and must implement IDownloader,
            // or this line throws.
            return (IDownloader)Activator.CreateInstance(type);
        }

        private static T Read<T>(string fileName)
        {
            using (Stream stream = File.OpenRead(fileName))
            {
                // The stream is closed even when deserializing throws.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
