namespace Structure
{
    /// <summary>
    /// Tells whether a save wrote a new row or changed an existing one.
    /// </summary>
    public enum DbCommandTypeResult
    {
        Inserted,
        Updated
    }
}
