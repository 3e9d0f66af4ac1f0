/*
 * PhotometryMF is a maintenance-factor record. It holds an ID, a maintenance interval and four
 * factors for the very clean, clean, normal and dirty conditions. The ID starts at -1 unless the
 * second constructor supplies one. All values are plain fields behind pass-through properties with
 * no validation. CreateHash turns the ID and all five numbers into one string and hashes it with
 * MD5Hash, so any change to a value, to its formatting or to the concatenation order changes the
 * result.
 */
using System;
using Dial.Security.Cryptography;

namespace Structure
{
    [Serializable]
    public class PhotometryMF
    {
        #region Private Members

        /// <summary>
        /// -1 marks a record that has no ID assigned yet.
        /// </summary>
        private int m_ID = -1;
        private double m_MaintenanceInterval;
        private double m_MFVeryClean;
        private double m_MFClean;
        private double m_MFNormal;
        private double m_MFDirty;

        #region Public Methods
        /// <summary>
        /// Erstellt aus Ausgangswerten einen Hash
        /// </summary>
        /// <returns></returns>
        public string CreateHash()
        {
            // The expression starts with a string, so every double is appended as text in the
            // current culture, with no separators. The order is ID, interval, clean, very clean,
            // normal, dirty. For example, ID 3, interval 1, clean 0.8, very clean 0.9, normal 0.7
            // and dirty 0.6 give "310.80.90.70.6".
            var hashValue = MD5Hash.ComputeHash(m_ID.ToString() + m_MaintenanceInterval + m_MFClean + m_MFVeryClean + m_MFNormal + m_MFDirty);
            return hashValue;
        }
        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Erstellt ein PhotoMFObjekt mit ungültiger ID (-1)
        /// </summary>
        public PhotometryMF()
        {
        }

        /// <summary>
        /// Erstellt ein PhotoMFObjekt mit der angegebenen ID
        /// </summary>
        /// <param name="id">MaintenanceFactorID</param>
        public PhotometryMF(int id)
        {
            // Sets only the ID. The interval and factors stay at 0.
            m_ID = id;
        }
        #endregion
        #region Properties

        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        public double MaintenanceInterval
        {
            get
            {
                return m_MaintenanceInterval;
            }
            set
            {
                m_MaintenanceInterval = value;
            }
        }

        public double MFVeryClean
        {
            get
            {
                return m_MFVeryClean;
            }
            set
            {
                m_MFVeryClean = value;
            }
        }

        public double MFClean
        {
            get
            {
                return m_MFClean;
            }
            set
            {
                m_MFClean = value;
            }
        }

        public double MFNormal
        {
            get
            {
                return m_MFNormal;
            }
            set
            {
                m_MFNormal = value;
            }
        }

        public double MFDirty
        {
            get
            {
                return m_MFDirty;
            }
            set
            {
                m_MFDirty = value;
            }
        }
        #endregion
    }
}
