/*
 * PhotometricGeometry is a light-emitting-object geometry. It keeps its photometric settings in a
 * PhotometryData and its four C-plane heights in a GeometryHeightLEO. The constructor creates
 * both. Setters recreate them if they have been set to null, but getters read them directly, so
 * the getters need a non-null object. Socket and power range are dial-defined Information entries
 * in the base info list and are replaced as a whole. The LDT file is kept in Files as LDC, and
 * model-override settings, LDC rotation and the LEO ID are stored as dial-defined info values.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class PhotometricGeometry : Geometry
    {
        #region Private Members

        /// <summary>
        /// Created in the constructor. The PhotoData setter can replace it with any value,
        /// including null.
        /// </summary>
        private PhotometryData m_PhotoData;
        private GeometryHeightLEO m_CHeights;
        
        /// <summary>
        /// Starts empty and is exposed by reference through PhotometryMFs.
        /// </summary>
        private List<PhotometryMF> m_PhotometryMFs = new List<PhotometryMF>();

        #endregion

        #region Constructors

        public PhotometricGeometry()
        {
            NodeType = (int)StructureEnums.NodeTypes.Geometry;
            NodeSubType = (int)StructureEnums.GeometrySubTypes.LightEmittingObject;
            // Creating both objects here lets the delegating getters work on a new instance
            // without any write first.
            m_PhotoData = new PhotometryData();
            m_CHeights = new GeometryHeightLEO();
        }

        #endregion

        #region Properties
        public LanguageDependentInformation Name
        {
            get
            {
                // Read-only view of the base language-dependent list. It returns the first
                // dial-defined name entry, or null. Names are written through SetName.
                foreach (var ldi in m_LangDepInfos)
                    if (ldi.InformationTypeID == (int)StructureEnums.LanguageDependentInfoTypes.LDI_NAME && ldi.DialDefined == 1)
                        return ldi;
                return null;
            }
        }

        public Information Socket
        {
            get
            {
                // Returns the first dial-defined socket entry, or null when there is none.
                foreach (var info in m_Infos)
                    if (info.InformationTypeID == (int)StructureEnums.InfoTypes.INFO_SOCKET && info.DialDefined == 1)
                        return info;
                return null;
            }

            set
            {
                // A null value is ignored, and any existing socket entry stays.
                if (value == null)
                    return;
                // Iterates backwards so RemoveAt does not skip the next item. Every dial-defined
                // socket entry is removed, and then the value is appended as given, without
                // checking its type or DialDefined flag.
                for (int I = m_Infos.Count - 1; I >= 0; I--)
                {
                    var info = m_Infos[I];
                    if (info.InformationTypeID == (int)StructureEnums.InfoTypes.INFO_SOCKET &&
                        info.DialDefined == (int)StructureEnums.SystemDefined.Yes)
                        m_Infos.RemoveAt(I);
                }
                m_Infos.Add(value);
            }
        }

        public Information PowerRange
        {
            get
            {
                foreach (var info in m_Infos)
                    if (info.InformationTypeID == (int)StructureEnums.InfoTypes.INFO_POWERRANGE && info.DialDefined == 1)
                        return info;
                return null;
            }

            set
            {
                if (value == null)
                    return;
                // Same replace-all-then-append rule as Socket, applied to power range entries.
                for (var I = m_Infos.Count - 1; I >= 0; I--)
                {
                    var info = m_Infos[I];
                    if (info.InformationTypeID == (int)StructureEnums.InfoTypes.INFO_POWERRANGE && info.DialDefined == (int)StructureEnums.SystemDefined.Yes)
                        m_Infos.RemoveAt(I);
                }
                m_Infos.Add(value);
            }
        }

        [Obsolete("Please use the OverrideModelGeometryEnum")]
        public bool OverrideModelGeometry
        {
            get
            {
                // The legacy flag is stored as 1 or 0 under its own info type. Only exactly 1
                // reads as true. It is a separate entry from OverrideModelGeometryEnum, so the two
                // do not update each other.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_OVERRIDE_BIM_GEOMETRY, 0d);

                if (value == 1)
                    return true;

                return false;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_OVERRIDE_BIM_GEOMETRY, value ? 1 : 0);
            }
        }

        public StructureEnums.OverrideModelGeometryEnum OverrideModelGeometryEnum
        {
            get
            {
                // Stored as an int with None as the default. An int that matches no member still
                // casts to an enum value without error.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_OVERRIDE_MODEL_GEOMETRY, (int)StructureEnums.OverrideModelGeometryEnum.None);
                return (StructureEnums.OverrideModelGeometryEnum)value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_OVERRIDE_MODEL_GEOMETRY, (int)value);
            }
        }

        public double LDCRotation
        {
            get
            {
                // Defaults to 0 when no rotation has been stored.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_LDC_ROTATION, 0d);
                return value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_LDC_ROTATION, value);
            }
        }

        public File LDC
        {
            get
            {
                foreach (var file in Files)
                    if (file.NodeSubType == (int)StructureEnums.FileSubTypes.LDT)
                        return file;
                return null;
            }
            set
            {
                var added = false;
                for (var I = 0; I < Files.Count; I++)
                {
                    // An existing LDT slot is overwritten with the value tagged as LDT, and null
                    // removes the slot.
                    if (Files[I].NodeSubType == (int)StructureEnums.FileSubTypes.LDT)
                    {
                        // The flag is set even when the slot is removed, so a null value never
                        // leads to an append below.
                        added = true;
                        if (value == null)
                            Files.RemoveAt(I);
                        else
                        {
                            value.NodeSubType = (int)StructureEnums.FileSubTypes.LDT;
                            Files[I] = value;
                        }
                        break;
                    }
                }
                // Runs only when no LDT slot was found. A non-null value is tagged LDT so that the
                // getter finds it.
                if (!added && value != null)
                {
                    value.NodeSubType = (int)StructureEnums.FileSubTypes.LDT;
                    Files.Add(value);
                }
            }
        }

        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_NAME, langID);
        }


        public void SetName(int langID, string name)
        {
            SetDialDefinedLDIString(StructureEnums.LanguageDependentInfoTypes.LDI_NAME, langID, name);
        }


        public void SetSocket(string socket)
        {
            // Null, empty or whitespace input is ignored. Otherwise a dial-defined socket entry is
            // built and passed to the Socket setter, which replaces any existing one.
            if (string.IsNullOrWhiteSpace(socket))
                return;
            Socket = new Information(socket) { DialDefined = 1, InformationTypeID = (int)StructureEnums.InfoTypes.INFO_SOCKET };
        }

        public void SetPowerRange(string powerRange)
        {
            // Same rule as SetSocket, applied to power range entries.
            if (string.IsNullOrWhiteSpace(powerRange))
                return;
            PowerRange = new Information(powerRange) { DialDefined = 1, InformationTypeID = (int)StructureEnums.InfoTypes.INFO_POWERRANGE };
        }

        /// <summary>
        /// creates CHeights-Object if it has yet to be created
        /// </summary>
        private void TestAndCreateCHeightsData()
        {
            if (m_CHeights == null)
                m_CHeights = new GeometryHeightLEO();
        }


        private void TestAndCreatePhotoData()
        {
            // Used only by setters. The getters do not recreate the object.
            if (m_PhotoData == null)
                m_PhotoData = new PhotometryData();
        }

        /// <summary>
        /// Returns the photometric Data object
        /// </summary>
        public PhotometryData PhotoData
        {
            get
            {
                return m_PhotoData;
            }
            set
            {
                m_PhotoData = value;
            }
        }

        /// <summary>
        /// Returns the Geometry Heights LEO object
        /// </summary>
        public GeometryHeightLEO CHeights
        {
            get
            {
                return m_CHeights;
            }
            set
            {
                m_CHeights = value;
            }
        }

        public double FluxCorrectionFactor
        {
            get
            {
                // Requires m_PhotoData to be non-null. After PhotoData has been set to null, this
                // getter throws until a setter recreates the object. The other photometry getters
                // behave the same way.
                return m_PhotoData.FluxCorrectionFactor;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.FluxCorrectionFactor = value;
            }
        }

        public int LDTInsertionSide
        {
            get
            {
                return m_PhotoData.LDTInsertionSide;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.LDTInsertionSide = value;
            }

        }

        public int LumDistType
        {
            get
            {
                return m_PhotoData.LumDistType;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.LumDistType = value;
            }
        }

        public double DimValue
        {
            get
            {
                return m_PhotoData.DimValue;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.DimValue = value;
            }
        }

        public bool Emergency
        {
            get
            {
                return m_PhotoData.Emergency;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.Emergency = value;
            }
        }

        public int CIELightEmittingObjTypeID
        {
            get
            {
                return m_PhotoData.CIELightEmittingObjTypeID;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.CIELightEmittingObjTypeID = value;
            }
        }

        public double ParasiticPower
        {
            get
            {
                return m_PhotoData.ParasiticPower;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.ParasiticPower = value;
            }
        }
        
        public bool LampCanOverridePhotometry
        {
            get
            {
                return m_PhotoData.LampCanOverridePhotometry;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.LampCanOverridePhotometry = value;
            }
        }

        public int LampUpdateFlag
        {
            get
            {
                return m_PhotoData.LampUpdateFlag;
            }
            set
            {
                TestAndCreatePhotoData();
                m_PhotoData.LampUpdateFlag = value;
            }
        }

        public List<PhotometryMF> PhotometryMFs
        {
            get
            {
                // Returned by reference, so callers edit the stored list directly.
                return m_PhotometryMFs;
            }
            set
            {
                m_PhotometryMFs = value;
            }
        }

        public int LeoID
        {
            get
            {
                // Stored as a double under the INFO_BUG_LEO_ID type. The cast truncates, and the
                // default is 0.
                var value = (int)GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_BUG_LEO_ID, 0d);
                return value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_BUG_LEO_ID, value);
            }

        }
        
        public double HeightC0
        {
            get
            {
                // Requires m_CHeights to be non-null. Setters recreate it through
                // TestAndCreateCHeightsData, but getters do not.
                return m_CHeights.HeightC0;
            }
            set
            {
                TestAndCreateCHeightsData();
                m_CHeights.HeightC0 = value;
            }
        }

        public double HeightC90
        {
            get
            {
                return m_CHeights.HeightC90;
            }
            set
            {
                TestAndCreateCHeightsData();
                m_CHeights.HeightC90 = value;
            }
        }

        public double HeightC180
        {
            get
            {
                return m_CHeights.HeightC180;
            }
            set
            {
                TestAndCreateCHeightsData();
                m_CHeights.HeightC180 = value;
            }
        }

        public double HeightC270
        {
            get
            {
                return m_CHeights.HeightC270;
            }
            set
            {
                TestAndCreateCHeightsData();
                m_CHeights.HeightC270 = value;
            }
        }
        #endregion
    }
}
