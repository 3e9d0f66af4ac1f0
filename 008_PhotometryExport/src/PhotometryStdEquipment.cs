namespace PhotometryExport
{
    /// <summary>
    /// One EULUMDAT lamp set: six lines from line 26 + 6 × index (number of lamps, lamp type,
    /// total flux, colour temperature, colour rendering, wattage).
    /// </summary>
    class PhotometryStdEquipment
    {
        public PhotometryStdEquipment(int index, string[] lines)
        {
            var first = 26 + index * 6;
            long value;
            PhotometricConverter.ParseToInt64(lines[first], out value);
            NrLamps = value;
            LampType = lines[first + 1];
            PhotometricConverter.ParseToInt64(lines[first + 2], out value);
            TotalFlux = value;
            double load;
            PhotometricConverter.ParseToDouble(lines[first + 5], out load);
            TotalLoad = load;
        }

        /// <summary>
        /// Number of lamps; -1 marks an absolute photometry.
        /// </summary>
        public long NrLamps { get; set; }

        public string LampType { get; set; }

        /// <summary>
        /// Total flux of the lamp set in lumens.
        /// </summary>
        public long TotalFlux { get; set; }

        /// <summary>
        /// Wattage of the lamp set including the ballast.
        /// </summary>
        public double TotalLoad { get; set; }
    }
}
