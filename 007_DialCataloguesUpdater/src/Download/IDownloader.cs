using System;

namespace Dial.Catalogues.Updater.Download
{
    /// <summary>
    /// Downloads one file. UpdateData.DownloaderClassName names the class, which is created by
    /// reflection and needs a public parameterless constructor.
    /// </summary>
    internal interface IDownloader
    {
        /// <summary>
        /// Reports the bytes received so far through progress. Throws when the download fails.
        /// </summary>
        void Download(string uri, string fileName, Action<long> progress);
    }
}
