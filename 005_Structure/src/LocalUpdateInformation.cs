/*
 * Holds the results of the last update check (file checksum, download URL, priority, update text,
 * version found and check time) as a serializable set of properties with no logic of its own, so
 * the defaults below are what a new, never-checked instance reports.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using Dial.Dialux;

namespace Structure
{
    [Serializable]
    public class LocalUpdateInformation
    {
        private string m_LastCheckSum = string.Empty;
        /// <summary>
        /// Stores the md5 checksum of the last checked xml file. 
        /// </summary>
        public string LastCheckSum
        {
            get { return m_LastCheckSum; }
            set { m_LastCheckSum = value; }
        }

        private string m_LastDownloadURL = string.Empty;
        /// <summary>
        /// Stores the URL where the last checked xml fjile could be found
        /// </summary>
        public string LastDownloadURL
        {
            get { return m_LastDownloadURL; }
            set { m_LastDownloadURL = value; }
        }

        /// <summary>
        /// Starts at 5 until a check stores another priority.
        /// </summary>
        private int m_LastPriority = 5;
        public int LastPriority
        {
            get { return m_LastPriority; }
            set { m_LastPriority = value; }
        }

        private string m_LastUpdateInformation = string.Empty;
        public string LastUpdateInformation
        {
            get { return m_LastUpdateInformation; }
            set { m_LastUpdateInformation = value; }
        }

        /// <summary>
        /// A fresh instance reports the all-zero four-part version until a check stores one.
        /// </summary>
        private string m_LastVersionFound = "0.0.0.0";
        public string LastVersionFound
        {
            get { return m_LastVersionFound; }
            set { m_LastVersionFound = value; }
        }

        /// <summary>
        /// DateTime.MinValue marks that no check has been recorded yet.
        /// </summary>
        private DateTime m_LastUpdateCheck = DateTime.MinValue;
        public DateTime LastUpdateCheck
        {
            get { return m_LastUpdateCheck; }
            set { m_LastUpdateCheck = value; }
        }
    }
}
