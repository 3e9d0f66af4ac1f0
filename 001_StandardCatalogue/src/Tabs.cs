namespace StandardCatalogue
{
    /// <summary>
    /// The tabs of the catalogue window.
    /// </summary>
    public enum Tabs
    {
        Search,
        Detail,
        Update,
        Manuf
    }
}
