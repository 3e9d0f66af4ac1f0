namespace Structure
{
    /// <summary>
    /// The template database version can be compared against this value.
    /// </summary>
    public static class TemplateDbConstants
    {
        /// <summary>
        /// the lowest Incremental database version that is still compatible with this Dms version.
        /// When commiting a released version this should be set to the version num of the template.
        /// </summary>
        public const int IncrementalDatabaseVersion = 21;
    }
}
