// Stand-in for the maker's update detection (Dial.Catalogues.UpdateDetection): checks in the
// background whether the update server holds a program newer than the running one or, for a
// database, an update newer than the database, and reports true, false, or null when no file of the
// server could be read and nothing newer was found.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Dial.Catalogues.Update;
using Dial.IO;

namespace Dial.Catalogues.UpdateDetection
{
    public class UpdateDetector : IUpdateDetector
    {
        private readonly string _releaseInformationUri;
        private readonly string _productVersion;
        private readonly IEnumerable<KeyValuePair<string, long>> _databaseUpdateIndexes;
        private volatile bool _aborted;

        /// <param name="databaseUpdateIndexes">The update index address of each database with the database date in ticks.</param>
        public UpdateDetector(string releaseInformationUri, string productVersion, IEnumerable<KeyValuePair<string, long>> databaseUpdateIndexes)
        {
            _releaseInformationUri = releaseInformationUri;
            _productVersion = productVersion;
            _databaseUpdateIndexes = databaseUpdateIndexes;
        }

        /// <summary>
        /// Reports the result on a background thread, unless the check has been aborted meanwhile.
        /// </summary>
        public void StartUpdateCheck(Action<bool?> updateAvailable)
        {
            var thread = new Thread(() =>
            {
                bool? result = IsUpdateAvailable();
                if (!_aborted)
                {
                    updateAvailable(result);
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public void AbortUpdateCheck()
        {
            _aborted = true;
        }

        private bool? IsUpdateAvailable()
        {
            bool unread = false;
            try
            {
                var release = (CatalogueUpdateReleaseInformation)Read(_releaseInformationUri);
                if (new Version(release.Version) > new Version(_productVersion))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                unread = true;
            }

            foreach (KeyValuePair<string, long> database in _databaseUpdateIndexes)
            {
                try
                {
                    if (((CatalogueDatabaseUpdateIndex)Read(database.Key)).RelevantUpdates(_productVersion, database.Value) != null)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    unread = true;
                }
            }

            return unread ? (bool?)null : false;
        }

        private static object Read(string uri)
        {
            using (var client = new WebClient())
            {
                return DataStreamUtilities.Deserialize(client.DownloadData(uri));
            }
        }
    }
}
