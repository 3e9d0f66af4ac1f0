/*
 * Holds a manufacturer node's data in two stores inherited from BasicFilesObject. Image files sit
 * in m_Files and are found by media category, an image subtype and a language ID. Per-language
 * text values go through GetDialDefinedLDIString and SetDialDefinedLDIString, keyed by a
 * LanguageDependentInfoTypes value. Each image getter scans m_Files and returns the first match or
 * null. Each image setter overwrites every matching entry in place, or appends the given file when
 * none match. The text accessors add no logic of their own, and InternalName is one
 * language-independent value kept as an Others info.
 */
using StructureEnums;
using System;

namespace Structure
{
    /// <summary>
    /// Herstellerinformationen
    /// </summary>
    [Serializable]
    public class ManufacturerInfo : BasicFilesObject
    {
        #region Constructor
        /// <summary>
        /// Runs after the base constructor and tags the node as a manufacturer with the
        /// user-defined subtype.
        /// </summary>
        public ManufacturerInfo()
            : base()
        {
            NodeType = (int)NodeTypes.Manufacturer;
            NodeSubType = (int)NodeSubTypes.UserDefined;
        }
        #endregion

        #region Properties
        public string InternalName
        {
            // Passes string.Empty as the default value for the lookup, and writes to the same
            // Others info that the setter updates.
            get { return GetDialDefinedInfoValue(InfoTypes.Others, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.Others, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// gets the Logo for the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public File GetLogo(int langID)
        {
            // Linear scan in list order that stops at the first entry that is non-null, in the
            // media category, of the logo subtype and for exactly langID, so a later duplicate is
            // never returned.
            foreach (File file in m_Files)
            {
                if (file != null
                    && file.FileCategory == (int)FileCategories.Media
                    && file.NodeSubType == (int)NodeSubTypes.ManImageLogo
                    && file.LanguageID == langID)
                {
                    return file;
                }
            }
            // There is no fallback to another language, so a logo stored only for langID 1 gives
            // null for langID 2.
            return null;
        }

        /// <summary>
        /// sets the Logo as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="file"></param>
        public void SetLogo(int langID, File file)
        {
            // Set only inside the loop, and decides whether the file is appended after the scan.
            bool found = false;
            // Unlike GetLogo, the loop does not stop at the first match: every matching entry is
            // replaced, so two logos for langID both end up pointing to file.
            for (int i = 0; i < m_Files.Count; i++)
            {
                if (m_Files[i] != null
                    && m_Files[i].FileCategory == (int)FileCategories.Media
                    && m_Files[i].NodeSubType == (int)NodeSubTypes.ManImageLogo
                    && m_Files[i].LanguageID == langID)
                {
                    // Passing null here blanks the slot instead of removing it. The getters skip
                    // null entries, so the logo then reads as absent, and a later SetLogo for the
                    // same langID finds no match and appends.
                    m_Files[i] = file;
                    found = true;
                }
            }
            if (!found)
            {
                // The file is appended as given, without checking or setting its category, subtype
                // or language. GetLogo(langID) finds it only if the caller already gave it the
                // media category, the logo subtype and this langID. A null file is appended too.
                m_Files.Add(file);
            }
        }

        /// <summary>
        /// gets the Picture for the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public File GetPicture(int langID)
        {
            // Matches the ManImagePictureLarge subtype, so GetPicture and SetPicture work on the
            // large picture slot.
            foreach (File file in m_Files)
            {
                if (file != null
                    && file.FileCategory == (int)FileCategories.Media
                    && file.NodeSubType == (int)NodeSubTypes.ManImagePictureLarge
                    && file.LanguageID == langID)
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetPicture but for ManImagePicture2. Each numbered picture is a separate
        /// slot per language, so Picture2 for langID 1 and for langID 2 are independent entries.
        /// </summary>
        public File GetPicture2(int langID)
        {
            foreach (File file in m_Files)
            {
                if (file != null
                    && file.FileCategory == (int)FileCategories.Media
                    && file.NodeSubType == (int)NodeSubTypes.ManImagePicture2
                    && file.LanguageID == langID)
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match scan, for the ManImagePicture3 subtype.
        /// </summary>
        public File GetPicture3(int langID)
        {
            foreach (File file in m_Files)
            {
                if (file != null
                    && file.FileCategory == (int)FileCategories.Media
                    && file.NodeSubType == (int)NodeSubTypes.ManImagePicture3
                    && file.LanguageID == langID)
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match scan, for the ManImagePicture4 subtype.
        /// </summary>
        public File GetPicture4(int langID)
        {
            foreach (File file in m_Files)
            {
                if (file != null
                    && file.FileCategory == (int)FileCategories.Media
                    && file.NodeSubType == (int)NodeSubTypes.ManImagePicture4
                    && file.LanguageID == langID)
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match scan, for the ManImagePicture5 subtype.
        /// </summary>
        public File GetPicture5(int langID)
        {
            foreach (File file in m_Files)
            {
                if (file != null
                    && file.FileCategory == (int)FileCategories.Media
                    && file.NodeSubType == (int)NodeSubTypes.ManImagePicture5
                    && file.LanguageID == langID)
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// sets the Picture as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="file"></param>
        public void SetPicture(int langID, File file)
        {
            // Same replace-all-or-append pattern as SetLogo, for the large picture. If m_Files
            // holds large pictures for langIDs 1 and 2, SetPicture(2, f) replaces the second,
            // while SetPicture(3, f) grows the list by one.
            bool found = false;
            for (int i = 0; i < m_Files.Count; i++)
            {
                if (m_Files[i] != null
                    && m_Files[i].FileCategory == (int)FileCategories.Media
                    && m_Files[i].NodeSubType == (int)NodeSubTypes.ManImagePictureLarge
                    && m_Files[i].LanguageID == langID)
                {
                    // Every match is overwritten, and passing null leaves a null slot that
                    // GetPicture skips.
                    m_Files[i] = file;
                    found = true;
                }
            }
            if (!found)
            {
                // Appended unchecked, so GetPicture finds it only if the file already carries the
                // media category, the large picture subtype and langID.
                m_Files.Add(file);
            }
        }

        /// <summary>
        /// Replace-all-or-append for the ManImagePicture2 slot, matching what GetPicture2 reads.
        /// </summary>
        public void SetPicture2(int langID, File file)
        {
            bool found = false;
            for (int i = 0; i < m_Files.Count; i++)
            {
                if (m_Files[i] != null
                    && m_Files[i].FileCategory == (int)FileCategories.Media
                    && m_Files[i].NodeSubType == (int)NodeSubTypes.ManImagePicture2
                    && m_Files[i].LanguageID == langID)
                {
                    m_Files[i] = file;
                    found = true;
                }
            }
            if (!found)
            {
                m_Files.Add(file);
            }
        }

        /// <summary>
        /// Replace-all-or-append for the ManImagePicture3 slot, matching what GetPicture3 reads.
        /// </summary>
        public void SetPicture3(int langID, File file)
        {
            bool found = false;
            for (int i = 0; i < m_Files.Count; i++)
            {
                if (m_Files[i] != null
                    && m_Files[i].FileCategory == (int)FileCategories.Media
                    && m_Files[i].NodeSubType == (int)NodeSubTypes.ManImagePicture3
                    && m_Files[i].LanguageID == langID)
                {
                    m_Files[i] = file;
                    found = true;
                }
            }
            if (!found)
            {
                m_Files.Add(file);
            }
        }

        /// <summary>
        /// Replace-all-or-append for the ManImagePicture4 slot, matching what GetPicture4 reads.
        /// </summary>
        public void SetPicture4(int langID, File file)
        {
            bool found = false;
            for (int i = 0; i < m_Files.Count; i++)
            {
                if (m_Files[i] != null
                    && m_Files[i].FileCategory == (int)FileCategories.Media
                    && m_Files[i].NodeSubType == (int)NodeSubTypes.ManImagePicture4
                    && m_Files[i].LanguageID == langID)
                {
                    m_Files[i] = file;
                    found = true;
                }
            }
            if (!found)
            {
                m_Files.Add(file);
            }
        }

        /// <summary>
        /// Replace-all-or-append for the ManImagePicture5 slot, matching what GetPicture5 reads.
        /// </summary>
        public void SetPicture5(int langID, File file)
        {
            bool found = false;
            for (int i = 0; i < m_Files.Count; i++)
            {
                if (m_Files[i] != null
                    && m_Files[i].FileCategory == (int)FileCategories.Media
                    && m_Files[i].NodeSubType == (int)NodeSubTypes.ManImagePicture5
                    && m_Files[i].LanguageID == langID)
                {
                    m_Files[i] = file;
                    found = true;
                }
            }
            if (!found)
            {
                m_Files.Add(file);
            }
        }

        /// <summary>
        /// sets the Adress as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="address"></param>
        public void SetAdress(int langID, string address)
        {
            // Stored per language, so SetAdress(1, a) leaves the address of every other langID
            // untouched.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Adress, langID, address);
        }

        /// <summary>
        /// gets the Adress of the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetAdress(int langID)
        {
            // Reads the Adress entry written by SetAdress for the same langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Adress, langID);
        }

        /// <summary>
        /// gets the Name of the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetName(int langID)
        {
            // Reads the Name entry written by SetName for the same langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        /// <summary>
        /// sets the Name as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="name"></param>
        public void SetName(int langID, string name)
        {
            // Each language keeps its own name under LanguageDependentInfoTypes.Name.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }

        /// <summary>
        /// gets the Database Version of the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetDBVersion(int langID)
        {
            // The database version is held per language like the other text values, so each langID
            // has to be queried on its own.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.DBVersion, langID);
        }

        public void SetDBVersion(int langID, string databaseVersion)
        {
            // Writes the DBVersion entry that GetDBVersion reads for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.DBVersion, langID, databaseVersion);
        }

        /// <summary>
        /// gets the Description of the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetDescription(int langID)
        {
            // Reads the Description entry written by SetDescription for langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID);
        }

        /// <summary>
        /// sets the Description as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="description"></param>
        public void SetDescription(int langID, string description)
        {
            // Writes the per-language Description entry.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID, description);
        }

        /// <summary>
        /// gets the E-Mail-Adress of the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetEmailAdress(int langID)
        {
            // Reads the first e-mail slot, EMailAddress, which is separate from EMailAddress2.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.EMailAddress, langID);
        }

        /// <summary>
        /// sets the E-Mail-Adress as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="emailAdress"></param>
        public void SetEmailAdress(int langID, string emailAdress)
        {
            // Writes the EMailAddress slot for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.EMailAddress, langID, emailAdress);
        }

        public string GetEmailAdress2(int langID)
        {
            // Second e-mail slot, stored under EMailAddress2.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.EMailAddress2, langID);
        }

        public void SetEmailAdress2(int langID, string emailAdress)
        {
            // Writes the EMailAddress2 slot for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.EMailAddress2, langID, emailAdress);
        }

        public string GetPhoneNumber(int langID)
        {
            // Reads the PhoneNumber slot for langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.PhoneNumber, langID);
        }

        public void SetPhoneNumber(int langID, string emailAdress)
        {
            // Stores the given value under PhoneNumber for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.PhoneNumber, langID, emailAdress);
        }

        public string GetPhoneNumber2(int langID)
        {
            // Reads the PhoneNumber2 slot, which is independent of PhoneNumber.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.PhoneNumber2, langID);
        }

        public void SetPhoneNumber2(int langID, string emailAdress)
        {
            // Stores the given value under PhoneNumber2 for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.PhoneNumber2, langID, emailAdress);
        }

        public string GetMobileNumber(int langID)
        {
            // Reads the MobileNumber slot for langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.MobileNumber, langID);
        }

        public void SetMobileNumber(int langID, string emailAdress)
        {
            // Stores the given value under MobileNumber for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.MobileNumber, langID, emailAdress);
        }

        public string GetMobileNumber2(int langID)
        {
            // Reads the MobileNumber2 slot for langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.MobileNumber2, langID);
        }

        public void SetMobileNumber2(int langID, string emailAdress)
        {
            // Stores the given value under MobileNumber2 for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.MobileNumber2, langID, emailAdress);
        }

        /// <summary>
        /// gets the URL of the Manufacturer
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetURL(int langID)
        {
            // Reads the per-language URL written by SetURL.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.URL, langID);
        }

        /// <summary>
        /// sets the URL as the Information in this Node
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="url"></param>
        public void SetURL(int langID, string url)
        {
            // Writes the URL entry for langID.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.URL, langID, url);
        }

        /// <summary>
        /// gets the ReleaseNote of this database
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetReleaseNote(int langID)
        {
            // Reads the ReleaseNote entry for langID.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ReleaseNote, langID);
        }

        /// <summary>
        /// sets the ReleaseNote for this database
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="text"></param>
        public void SetReleaseNote(int langID, string text)
        {
            // Writes the ReleaseNote entry for langID, kept on the manufacturer node like its
            // other text values.
            SetDialDefinedLDIString(LanguageDependentInfoTypes.ReleaseNote, langID, text);
        }
        #endregion
    }
}
