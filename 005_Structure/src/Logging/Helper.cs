namespace Structure.Logging
{
    /// <summary>
    /// Text helpers for values written to logs and size-limited columns.
    /// </summary>
    public static class Helper
    {
        public static string ShortenString(string input, int maxLength)
        {
            return Structure.Helper.ShortenString(input, maxLength);
        }
    }
}
