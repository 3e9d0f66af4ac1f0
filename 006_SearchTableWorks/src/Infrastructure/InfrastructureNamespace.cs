namespace SearchTableWorks.Infrastructure
{
    /// <summary>
    /// SearchTableManager.4.cs imports this namespace; nothing of it is used.
    /// </summary>
    internal static class InfrastructureNamespace
    {
    }
}
