/*
 * LampGeometry is a lamp geometry node. It combines a LampDataObj, lamp maintenance factors,
 * version groups, language-dependent name, number, colour and description, and BMP and LDT files
 * in the inherited Files list. Clone makes a deep copy by binary round-tripping the whole object
 * graph. GetLampHash builds a fingerprint from the lamp data, every language entry, the info
 * entries apart from the dial-defined lamp change count, the maintenance factors and the
 * photometry checksum. LampData must therefore be set before hashing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Dial.Security.Cryptography;

// ReSharper disable once CheckNamespace
namespace Structure
{
    [Serializable]
    public class LampGeometry : Geometry, ICloneable
    {
        #region Constructors

        public LampGeometry()
        {
            NodeType = (int)StructureEnums.NodeTypes.Geometry;
            // Marks the node with the Lamp subtype of Geometry.
            NodeSubType = (int)StructureEnums.GeometrySubTypes.Lamp;
        }

        #endregion

        #region Properties

        public File Picture
        {
            get
            {
                // Returns the first non-null file tagged BMP, or null when there is none.
                foreach (var file in Files)
                    if (file != null && file.NodeSubType == (int)StructureEnums.FileSubTypes.BMP)
                        return file;
                return null;
            }
            set
            {
                // When a BMP slot exists, null removes it and a non-null value is retagged BMP and
                // replaces it. With no slot, a non-null value is retagged and appended, and null
                // does nothing.
                var added = false;
                for (var I = 0; I < Files.Count; I++)
                    if (Files[I] != null && Files[I].NodeSubType == (int)StructureEnums.FileSubTypes.BMP)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(I);
                            break;
                        }
                        value.NodeSubType = (int)StructureEnums.FileSubTypes.BMP;
                        Files[I] = value;
                        added = true;
                        break;
                    }
                if (!added && value != null)
                {
                    value.NodeSubType = (int)StructureEnums.FileSubTypes.BMP;
                    Files.Add(value);
                }
            }
        }

        public string UpdateGUID
        {
            get
            {
                // Stored as a string info value. It reads as empty when no entry exists.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_UPDATEGUID, string.Empty);
                return value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_UPDATEGUID, value);
            }
        }

        #endregion Properties

        #region Private Members

        /// <summary>
        /// Stays null until it is assigned. GetLampHash reads its members directly, so it must be
        /// set first.
        /// </summary>
        private LampDataObj _lampData;

        private List<LampMF> _lampMFs = new List<LampMF>();
        private List<Group> _groups = new List<Group>();

        /// <summary>
        /// -1 means that no lamp type has been assigned.
        /// </summary>
        private int _lampTypeID = -1;

        #endregion Private Members

        #region Public Methods

        #region Interface ICloneable

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
        public object Clone()
        {
            // Everything reachable from this object must be serializable, including files, lamp
            // data and the lists. The clone therefore shares no references with the source.
            Object clone;
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, this);
                // Rewinds the stream after writing. Without this, Deserialize would start reading
                // at the end of the stream.
                ms.Position = 0;
                clone = formatter.Deserialize(ms);
                ms.Close();
            }
            return clone;
        }

        #endregion Interface ICloneable

        #region Private Methods

        /// <summary>
        /// Same rule as in Equipment. It replaces the first LDT slot or appends, and it does not
        /// retag, so a file that is not already tagged LDT is not found by PhotometryFile.
        /// </summary>
        private void SetPhotometryFile(File photometryFile)
        {
            var added = false;
            for (var I = 0; I < Files.Count; I++)
                if (Files[I] != null && Files[I].NodeSubType == (int)StructureEnums.FileSubTypes.LDT)
                {
                    Files[I] = photometryFile;
                    added = true;
                    break;
                }
            if (!added && photometryFile != null)
                Files.Add(photometryFile);
        }

        #endregion Private Methods

        #region Information Methods
        /* Getter- and Setter- methods for files, informations, standardized information,
         * language Specific Informations and arrays of objects
         */

        #region Getter & Setter for LDI

        /// <summary>
        /// This method sets the lamp's name for a specific language
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <param name="name">The name</param>
        public void SetName(int langID, string name) 
        {
            // Each language ID keeps its own text under the dial-defined name type. The base
            // helpers do the lookup and storage.
            SetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_NAME, langID, name);
        }

        /// <summary>
        /// This method gets the lamp's name
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <returns>The name</returns>
        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_NAME, langID);
        }

        /// <summary>
        /// This method sets the lamp's number for a specific language
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <param name="name">The number</param>
        public void SetNumber(int langID, string name)
        {
            SetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_NUMBER, langID, name);
        }

        /// <summary>
        /// This method gets the lamp's number
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <returns>The number</returns>
        public string GetNumber(int langID)
        {
            return GetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_NUMBER, langID);
        }

        /// <summary>
        /// This method gets the lamp's lamp color for a specific language
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <returns>The lamp color</returns>
        public string GetLampColor(int langID)
        {
            return GetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_LAMPCOLOR, langID);
        }

        /// <summary>
        /// This method sets the lamp's lamp color for a specific language
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <param name="lampColor">The lamp color</param>
        public void SetLampColor(int langID, string lampColor)
        {
            SetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_LAMPCOLOR, langID, lampColor);
        }

        public override string ToString()
        {
            // Uses the name for language 0, so ID 12 with the name "A" gives "12 - A".
            return ID + " - " + GetName(0);
        }

        /// <summary>
        /// This method sets the lamp's description for a specific language
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <param name="description">The description</param>
        public void SetDescription(int langID, string description)
        {
            SetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_DESCRIPTION, langID, description);
        }

        /// <summary>
        /// This method gets the lamp's description
        /// </summary>
        /// <param name="langID">The language's ID</param>
        /// <returns>The description</returns>
        public string GetDescription(int langID)
        {
            return GetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_DESCRIPTION, langID);
        }

        #endregion


        #region Getter & Setter for Information

        /// <summary>
        /// This method sets the lamp's ean code/gtin number
        /// </summary>
        /// <param name="ean">The EAN</param>
        [Obsolete("Use Property EanGtin instead")]
        public void SetEanGtin(string ean)
        {
            // Writes the same INFO_EANGTIN entry as the EanGtin property, so both ways of access
            // see the same value.
            SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_EANGTIN, ean);
        }

        /// <summary>
        /// This method gets the lamp's ean code/gtin number
        /// </summary>
        /// <returns>The EAN</returns>
        [Obsolete("Use Property EanGtin instead")]
        public string GetEanGtin()
        {
            return GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_EANGTIN, string.Empty);
        }

        #endregion

        #endregion Information Methods

        #region Hash Methods

        public string GetLampHash()
        {
            // The fields are appended in a fixed order with no separators. Reordering them or
            // adding a field changes every hash already computed.
            var hashSource = new StringBuilder();

            // LampData must not be null here.
            hashSource.Append(LampData.CIELampType);
             hashSource.Append(LampData.ColorIndex);
            hashSource.Append(LampData.ControlGearType);
            hashSource.Append(LampData.CorrectionFactor);
            hashSource.Append(LampData.EmergencyBallastLumenFactor);
            hashSource.Append(LampData.Flux);
            hashSource.Append(LampData.ILCOS);
            hashSource.Append(LampData.LifeTime);
            hashSource.Append(LampData.Manufacturer);
            hashSource.Append(LampData.Power);
            hashSource.Append(LampData.SocketType);
            hashSource.Append(LampData.Voltage);

            // Language entries are taken in list order, so the same entries in a different order
            // give a different hash.
            foreach (LanguageDependentInformation langInfo in LangDepInfos)
            {
                hashSource.Append(langInfo.InformationTypeID);
                hashSource.Append(langInfo.DialDefined);
                hashSource.Append(langInfo.Content);
            }

            foreach (Information info in Infos)
            {
                // Only an entry that is both dial-defined and of the lamp change count type is
                // skipped. Changing that count therefore leaves the hash the same, while a
                // non-dial-defined entry with that type ID is still hashed.
                if ((info.DialDefined != 1 || info.InformationTypeID != (int)StructureEnums.InfoTypes.INFO_LAMPCHANGECOUNT))
                {
                    hashSource.Append(info.InformationTypeID);
                    hashSource.Append(info.DialDefined);
                    hashSource.Append(info.Content);
                    hashSource.Append(info.NumericContent);
                }
            }

            foreach (LampMF lampMF in LampMFs)
            {
                // LampMFs must not be null. Its entries contribute in list order.
                hashSource.Append(lampMF.BurningTime);
                hashSource.Append(lampMF.LumenMaintenanceFactor);
                hashSource.Append(lampMF.SurvivalFactor);
            }

            if (PhotometryFile != null)
            {
                // Only the photometry file's checksum goes into the hash, not the file content
                // itself.
                hashSource.Append(PhotometryFile.Checksum);
            }

            var hashValue = MD5Hash.ComputeHash(hashSource.ToString());

            return hashValue;
        }

        #endregion

        #endregion Public Methods

        #region getter & setter

        public int LampTypeID
        {
            get
            {
                return _lampTypeID;
            }
            set
            {
                _lampTypeID = value;
            }
        }

        /// <summary>
        /// The lamp acts in these version groups
        /// </summary>
        public List<Group> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
            }
        }

        /// <summary>
        /// Returns the name of the lamp
        /// </summary>
        public LanguageDependentInformation Name
        {
            get
            {
                var info = GetDialDefinedLDI(StructureEnums.LanguageDependentInfoTypes.LDI_NAME);
                return info;
            }
            set
            {
                // Accepts only a non-null, dial-defined entry whose InformationTypeID is the
                // literal 0. Anything else throws ArgumentException and stores nothing.
                if (value != null && value.InformationTypeID == 0 && value.DialDefined == 1)
                    SetDialDefinedLDI(value);
                else throw new ArgumentException("The LDI is null, has the wrong information type or is not dialdefined!");
            }
        }

        public LanguageDependentInformation Description
        {
            get
            {
                var info = GetDialDefinedLDI(StructureEnums.LanguageDependentInfoTypes.LDI_DESCRIPTION);
                return info;
            }
            set
            {
                // Checks against the LDI_DESCRIPTION type. A mismatch, a null value or a
                // non-dial-defined entry throws and stores nothing.
                if (value != null && value.InformationTypeID == (int)StructureEnums.LanguageDependentInfoTypes.LDI_DESCRIPTION && value.DialDefined == 1)
                    SetDialDefinedLDI(value);
                else throw new ArgumentException("The LDI is null, has the wrong information type or is not dial defined!");
            }
        }

        public string EanGtin
        {
            get
            {
                var info = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_EANGTIN, string.Empty);
                return info;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_EANGTIN, value);
            }
        }

        /// <summary>
        /// Returns the lamp color of the lamp
        /// </summary>
        public LanguageDependentInformation LampColor
        {
            get
            {
                var info = GetDialDefinedLDI(StructureEnums.LanguageDependentInfoTypes.LDI_LAMPCOLOR);
                return info;
            }
            set
            {
                // Requires InformationTypeID to be the literal 7 and DialDefined to be 1.
                // Otherwise it throws and stores nothing.
                if (value != null && value.InformationTypeID == 7 && value.DialDefined == 1)
                    SetDialDefinedLDI(value);
                else throw new ArgumentException("The LDI is null, has the wrong information type or is not dialdefined!");
            }
        }

        /// <summary>
        /// Returns the lampdata of a specific lamp.
        /// </summary>
        public LampDataObj LampData
        {
            get
            {
                return _lampData;
            }
            set
            {
                _lampData = value;
            }
        }

        /// <summary>
        /// Returns the Photometric Data File file object
        /// </summary>
        public File PhotometryFile
        {
            get
            {
                // Returns the first non-null file tagged LDT, or null when there is none.
                foreach (var file in Files)
                    if (file != null && file.NodeSubType == (int)StructureEnums.FileSubTypes.LDT)
                        return file;

                return null;
            }
            set
            {
                SetPhotometryFile(value);
            }
        }

        /// <summary>
        /// Returns all the lamp specific maintenance factors.
        /// </summary>
        public List<LampMF> LampMFs
        {
            get
            {
                // Returned by reference, so callers edit the stored list directly.
                return _lampMFs;
            }
            set
            {
                _lampMFs = value;
            }
        }

        #endregion

    }
}
