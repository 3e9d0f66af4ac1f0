namespace PdfStandardDocument
{
    /// <summary>
    /// Language ids (Windows LCIDs) the data sheets treat apart; International (0) is the
    /// database's language-neutral text.
    /// </summary>
    public static class Languages
    {
        public const int International = 0;
        public const int ChineseTraditional = 1028;
        public const int Japanese = 1041;
        public const int Korean = 1042;
        public const int ChineseSimplified = 2052;
    }
}
