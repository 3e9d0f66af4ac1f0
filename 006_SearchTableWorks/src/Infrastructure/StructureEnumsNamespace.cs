namespace Structure_Enums
{
    /// <summary>
    /// SearchTableManager.cs imports this namespace; nothing of it is used.
    /// </summary>
    internal static class SearchTableWorksStructureEnumsNamespace
    {
    }
}
