// Stand-in for the maker's namespaces DialuxDatabaseStructure and DialuxDatabaseStructure.Repositories:
// the code only imports them.
namespace DialuxDatabaseStructure
{
    internal static class DatabaseStructureNamespace
    {
    }
}

namespace DialuxDatabaseStructure.Repositories
{
    internal static class RepositoriesNamespace
    {
    }
}
