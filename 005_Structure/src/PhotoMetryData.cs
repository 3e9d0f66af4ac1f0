using System;

namespace Structure
{
    /// <summary>
    /// Photometry data will be used for "GeoMod" "D light Leo" interface or the "GDTF" interface.
    /// </summary>
    [Serializable]
    public class PhotometryData
    {
        #region Fields

        private int m_CIELightEmittingObjTypeID;
        private double m_DimValue;
        private bool m_Emergency;
        /// <summary>
        /// -1 means no link to a module or lamp has been made yet.
        /// </summary>
        private int m_ID = -1;
        private double m_ParasiticPower;
        private double m_PosX;
        private double m_PosY;
        private double m_PosZ;
        private double m_RotX;
        private double m_RotY;
        private double m_RotZ;
        /// <summary>
        /// Defaults to true, so a lamp's own photometry is kept unless this is cleared.
        /// </summary>
        private bool m_LampCanOverridePhotometry = true;
        private int m_LampUpdateFlag = 1;
        /// <summary>
        /// Defaults to 1.0, which leaves the photometry unscaled.
        /// </summary>
        private double m_FluxCorrectionFactor = 1.0;
        /// <summary>
        /// The LDT insertion side, light distribution type and update flag all default to 1, not 0.
        /// </summary>
        private int m_LDTInsertionSide = 1;
        private int m_LumDistType = 1;

        #endregion

        #region Properties
        /// <summary>
        /// Internes Feld um Beziehung zwischen Modul und z.B. Lampe herzustellen, da die Photometrischen Daten innerhalb von Kanelen immer referenziert sind.
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        /// <summary>
        /// Rotation Lamp in degrees
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Rotation der LEO-Fläche GeoModX benutzen!")]
        public double RotX
        {
            get { return m_RotX; }
            set { m_RotX = value; }
        }

        /// <summary>
        /// Rotation Lamp in degrees
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Rotation der LEO-Fläche GeoModY benutzen!")]
        public double RotY
        {
            get { return m_RotY; }
            set { m_RotY = value; }
        }

        /// <summary>
        /// Rotation Lamp in degrees
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Rotation der LEO-Fläche GeoModZ benutzen!")]
        public double RotZ
        {
            get { return m_RotZ; }
            set { m_RotZ = value; }
        }

        /// <summary>
        /// Position Lamp in meters
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Positionierung der LEO-Fläche GeoModX benutzen!")]
        public double PosX
        {
            get { return m_PosX; }
            set { m_PosX = value; }
        }

        /// <summary>
        /// Position Lamp in meters
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Positionierung der LEO-Fläche GeoModY benutzen!")]
        public double PosY
        {
            get { return m_PosY; }
            set { m_PosY = value; }
        }

        /// <summary>
        /// Position Lamp in meters
        /// </summary>
        [Obsolete("Wird nicht verwendet: Zur Positionierung der LEO-Fläche GeoModZ benutzen!")]
        public double PosZ
        {
            get { return m_PosZ; }
            set { m_PosZ = value; }
        }

        /// <summary>
        /// ID of the item give the type of the luminaire’s distribution.
        /// </summary>
        public int LumDistType
        {
            get { return m_LumDistType; }
            set { m_LumDistType = value; }
        }

        /// <summary>
        /// Actual dimming value in percent.
        /// </summary>
        public double DimValue
        {
            get { return m_DimValue; }
            set { m_DimValue = value; }
        }

        /// <summary>
        /// Indication flag, if the lamp is emergency luminaire.
        /// </summary>
        public bool Emergency
        {
            get { return m_Emergency; }
            set { m_Emergency = value; }
        }

        /// <summary>
        /// References to the light emitting type of the luminaire in accordance with the list in the CIE S 015:2005 (indirect lighting, direct light emitting).
        /// </summary>
        public int CIELightEmittingObjTypeID
        {
            get { return m_CIELightEmittingObjTypeID; }
            set { m_CIELightEmittingObjTypeID = value; }
        }

        /// <summary>
        /// Luminaire’s additional power consumption for its control electronics in Watts.
        /// </summary>
        public double ParasiticPower
        {
            get { return m_ParasiticPower; }
            set { m_ParasiticPower = value; }
        }

        /// <summary>
        /// Flag for the LDT-Exporter if the Lamp/GDTFLight (default true), has a own usable photometry or should be overridden by module photometry
        /// </summary>
        public bool LampCanOverridePhotometry
        {
            get { return m_LampCanOverridePhotometry; }
            set { m_LampCanOverridePhotometry = value; }
        }

        /// <summary>
        /// Flag that can be set if a lamp is replaced by a new one and does no longer match any entry in the famlptypes.
        /// </summary>
        public int LampUpdateFlag
        {
            get { return m_LampUpdateFlag; }
            set { m_LampUpdateFlag = value; }
        }

        /// <summary>
        /// Factor to scale the photometry artificial to the given flux of metaphones
        /// [min 0.0, max 1.0] default = 1.0 or "Null"
        /// </summary>
        public double FluxCorrectionFactor
        {
            get { return m_FluxCorrectionFactor; }
            set { m_FluxCorrectionFactor = value; }
        }

        /// <summary>
        /// Side of classic photometry datafile LDT
        /// </summary>
        public int LDTInsertionSide
        {
            get { return m_LDTInsertionSide; }
            set { m_LDTInsertionSide = value; }
        }
        #endregion
    }
}
