namespace Structure
{
    /// <summary>
    /// Represents an error type.
    /// </summary>
    public enum ErrorClass
    {
        /// <summary>
        /// The levels are spaced by 100, so they can be ordered and compared as numbers.
        /// </summary>
        Unknown = 0,
        DebugInfo = 100,
        DebugWarning = 200,
        Warning = 300,
        Error = 400,
        Crashlog = 500
    }
};
