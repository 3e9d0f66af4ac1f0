namespace Structure
{
    /// <summary>
    /// Fixed ids of the catalogue tables NodeType, LanguageDependentInfoType and of the
    /// dial-defined marker, as plain numbers for SQL parameters.
    /// </summary>
    public static class FixedTables
    {
        public static class _NodeType
        {
            public const int Article = (int)StructureEnums.NodeTypes.Article;
        }

        public static class _LanguageDependentInfoType
        {
            public const int Name = (int)StructureEnums.LanguageDependentInfoTypes.Name;
            public const int Number = (int)StructureEnums.LanguageDependentInfoTypes.Number;
        }

        public static class _DialDefined
        {
            public const int True = 1;
        }
    }
}
