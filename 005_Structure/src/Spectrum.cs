using System;

namespace Structure
{
    /// <summary>
    /// A row of table Spectrum: its label, its content (Type tells the format, e.g. CSV) and its
    /// ID, -1 while it is not stored.
    /// </summary>
    [Serializable]
    public class Spectrum
    {
        public Spectrum()
        {
            ID = -1;
        }

        public int ID { get; set; }

        public string Label { get; set; }

        public string Content { get; set; }

        public int Type { get; set; }
    }
}
