namespace SearchTableWorks.Infrastructure
{
    /// <summary>
    /// SearchTableManager.ArticleEntries.cs imports this namespace; nothing of it is used.
    /// </summary>
    internal static class InfrastructureNamespace
    {
    }
}
