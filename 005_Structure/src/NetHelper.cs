/*
 * Wraps one WebClient for asynchronous downloads to a file or into memory. Its completion events
 * are raised again from this object, so handlers get the NetHelper as sender. Proxy and login
 * settings are plain properties that are applied to the client only when a download starts, so
 * they must be set before DownloadAsync or DownloadStreamAsync. The same client serves every call,
 * so its proxy and credentials carry over between downloads, and CancelDownloadAsync stops
 * whatever it is running.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Structure
{
    /// <summary>
    /// Internetzugriff mit System.Net.WebClient.
    /// Downloadfortschritt wird nicht protokolliert.
    /// </summary>
    public class NetHelper
    {
        #region Fields
        /// <summary>
        /// Shared by both download methods; WebClient does not run a second asynchronous operation
        /// while one is still busy.
        /// </summary>
        private readonly WebClient WC;
        private string m_Password = string.Empty;
        private string m_ProxyAdress = string.Empty;
        private string m_ProxyPassword = string.Empty;
        /// <summary>
        /// Used only when ProxyAdress is non-empty; 8080 is the port taken when none is set.
        /// </summary>
        private int m_ProxyPort = 8080;
        private string m_ProxyUserDomain = string.Empty;
        private string m_ProxyUserName = string.Empty;
        private string m_UserName = string.Empty;
        #endregion

        #region Constructor
        public NetHelper()
        {
            // Handlers are attached once here, so every completion of the shared client is
            // forwarded through this object's events.
            WC = new WebClient();
            WC.DownloadFileCompleted += WC_DownloadFileCompleted;
            WC.DownloadDataCompleted += WC_DownloadDataCompleted;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Benutzername für den Zugriff.
        /// </summary>
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        /// <summary>
        /// Passwort.
        /// </summary>
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public string ProxyAdress
        {
            get { return m_ProxyAdress; }
            set { m_ProxyAdress = value; }
        }

        public string ProxyUserName
        {
            get { return m_ProxyUserName; }
            set { m_ProxyUserName = value; }
        }

        public int ProxyPort
        {
            get { return m_ProxyPort; }
            set { m_ProxyPort = value; }
        }

        public string ProxyPassword
        {
            get { return m_ProxyPassword; }
            set { m_ProxyPassword = value; }
        }

        public string ProxyUserDomain
        {
            get { return m_ProxyUserDomain; }
            set { m_ProxyUserDomain = value; }
        }

        /// <summary>
        /// gets or sets the Proxy informations
        /// </summary>
        public IWebProxy Proxy
        {
            // A proxy assigned here stays only until a download runs with a non-empty ProxyAdress,
            // which replaces it with a WebProxy built from the Proxy properties.
            get { return WC.Proxy; }
            set { WC.Proxy = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lädt eine Datei für eine gegebene URL asynchron herunter.
        /// </summary>
        /// <param name="url">Quelle</param>
        /// <param name="fileName">Ziel</param>
        public void DownloadAsync(string url, string fileName)
        {
            // Checks the field, but builds the proxy from the properties, which read the same
            // fields.
            if (!string.IsNullOrEmpty(m_ProxyAdress))
            {
                var proxy = new WebProxy(ProxyAdress, ProxyPort);
                proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword, ProxyUserDomain);
                WC.Proxy = proxy;
            }

            // With an empty UserName no credentials are assigned, so any set by an earlier
            // download stay on the client.
            if (!string.IsNullOrEmpty(m_UserName))
            {
                WC.Credentials = new NetworkCredential(m_UserName, m_Password);
            }

            // Throws at once for a null, relative or malformed URL, before any download starts.
            var uri = new Uri(url);
            // Returns immediately; completion, errors and cancellation arrive through
            // DownloadFileCompleted.
            WC.DownloadFileAsync(uri, fileName);
        }

        /// <summary>
        /// Lädt einen Stream für eine gegebene URL asynchron herunter.
        /// </summary>
        /// <param name="url">Quelle</param>
        public void DownloadStreamAsync(string url)
        {
            if (!string.IsNullOrEmpty(m_ProxyAdress))
            {
                var proxy = new WebProxy(ProxyAdress, ProxyPort);
                proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword, ProxyUserDomain);
                WC.Proxy = proxy;
            }

            if (!string.IsNullOrEmpty(m_UserName))
            {
                WC.Credentials = new NetworkCredential(m_UserName, m_Password);
            }

            var uri = new Uri(url);
            // The downloaded bytes are not returned; they arrive in the Result of the
            // DownloadDataCompleted event arguments.
            WC.DownloadDataAsync(uri);
        }

        private void WC_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // A completion with no subscriber is ignored.
            if (DownloadDataCompleted != null)
            {
                DownloadDataCompleted(this, e);
            }
        }

        private void WC_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Passes the original event arguments on, so Error and Cancelled are still available
            // to the handler.
            if (DownloadFileCompleted != null)
            {
                DownloadFileCompleted(this, e);
            }
        }

        public event AsyncCompletedEventHandler DownloadFileCompleted;
        public event DownloadDataCompletedEventHandler DownloadDataCompleted;

        /// <summary>
        /// Abbruch
        /// </summary>
        public void CancelDownloadAsync()
        {
            // A cancelled download still raises its completion event, with Cancelled set in the
            // event arguments.
            WC.CancelAsync();
        }
        #endregion
    }
}
