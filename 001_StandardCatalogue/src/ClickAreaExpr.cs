namespace StandardCatalogue
{
    /// <summary>
    /// A rectangle on a named control whose click opens an URL, read from the ClickArea resource.
    /// </summary>
    public class ClickAreaExpr
    {
        public string Control { get; set; }

        public string Language { get; set; }

        public string URL { get; set; }

        public int PosX { get; set; }

        public int PosY { get; set; }

        public int SizeX { get; set; }

        public int SizeY { get; set; }
    }
}
