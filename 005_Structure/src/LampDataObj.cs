using System;

namespace Structure
{
    /// <summary>
    /// A row of table LampData: the electrical, photometric and physical data of a lamp. ID is -1
    /// while the row is not stored.
    /// </summary>
    [Serializable]
    public class LampDataObj
    {
        public LampDataObj()
        {
            ID = -1;
        }

        public int ID { get; set; }

        /// <summary>
        /// Load in Watt (column Load).
        /// </summary>
        public double Power { get; set; }

        public double Flux { get; set; }

        public int ColorIndex { get; set; }

        public double CorrectionFactor { get; set; }

        public int LifeTime { get; set; }

        /// <summary>
        /// Column CIELampTypeID.
        /// </summary>
        public int CIELampType { get; set; }

        public double EmergencyBallastLumenFactor { get; set; }

        public string Manufacturer { get; set; }

        public string ILCOS { get; set; }

        public double Voltage { get; set; }

        /// <summary>
        /// Column Socket.
        /// </summary>
        public string SocketType { get; set; }

        public string ControlGearType { get; set; }

        public bool IsAbsolutePhotometry { get; set; }

        public double Efficacy { get; set; }

        public int IntegratedBallast { get; set; }

        /// <summary>
        /// Column ZVEI.
        /// </summary>
        public string Zvei { get; set; }

        public string UtilityFrequency { get; set; }

        public int RequiredBallast { get; set; }

        public double BeamAngle { get; set; }

        /// <summary>
        /// Column ColorTemp.
        /// </summary>
        public string ColorTemperature { get; set; }

        public bool IsHidden { get; set; }

        public int Shape { get; set; }

        public double Length { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public string EnergyLabel { get; set; }

        public int CurrentType { get; set; }

        public int MaintenanceType { get; set; }
    }
}
