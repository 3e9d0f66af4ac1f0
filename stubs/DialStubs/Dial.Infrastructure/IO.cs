// Stand-in for the maker's namespace Dial.Infrastructure.IO: the code only imports it.
namespace Dial.Infrastructure.IO
{
    internal static class InfrastructureIONamespace
    {
    }
}
