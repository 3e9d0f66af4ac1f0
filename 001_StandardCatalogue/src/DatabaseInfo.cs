namespace StandardCatalogue
{
    using System;

    /// <summary>
    /// A registered catalogue database as the update page shows it.
    /// </summary>
    public class DatabaseInfo
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public string Label { get; set; }

        public string UpdateIndexUrl { get; set; }

        public DateTime Date { get; set; }
    }
}
