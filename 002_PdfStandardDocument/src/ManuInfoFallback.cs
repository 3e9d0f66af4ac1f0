namespace PdfStandardDocument
{
    /// <summary>
    /// The manufacturer block used when the database holds no manufacturer info. Logo is the
    /// picture file's bytes (SVG, PNG or JPEG).
    /// </summary>
    public class ManuInfoFallback
    {
        public string Mail { get; set; }
        public string Url { get; set; }
        public string Adress { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public byte[] Logo { get; set; }
    }
}
