using System;

namespace Structure
{
    /// <summary>
    /// A row of table LampMF: lumen maintenance and survival factor of a lamp after a burning time.
    /// </summary>
    [Serializable]
    public class LampMF
    {
        public LampMF()
        {
            ID = -1;
        }

        public int ID { get; set; }

        public double BurningTime { get; set; }

        public double LumenMaintenanceFactor { get; set; }

        public double SurvivalFactor { get; set; }
    }
}
