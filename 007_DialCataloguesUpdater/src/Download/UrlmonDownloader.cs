/*
 * Copies the resource at a URI into a new or overwritten file in chunks of up to 81920 bytes,
 * reporting the running byte total after each chunk; the client and both streams are disposed even
 * when a read or write throws.
 */
using System;
using System.IO;
using System.Net;

namespace Dial.Catalogues.Updater.Download
{
    /// <summary>
    /// The downloader named by default. It downloads through WebClient, so http and file URIs
    /// alike.
    /// </summary>
    internal class UrlmonDownloader : IDownloader
    {
        public void Download(string uri, string fileName, Action<long> progress)
        {
            using (var client = new WebClient())
            using (Stream source = client.OpenRead(uri))
            using (Stream target = File.Create(fileName))
            {
                var buffer = new byte[81920];
                long received = 0;
                int count;
                while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, count);
                    received += count;
                    // The total received so far, not this chunk's count.
                    progress(received);
                }
            }
        }
    }
}
