// Stand-in for the maker's namespace Dial.External: the code only imports it.
namespace Dial.External
{
    internal static class ExternalNamespace
    {
    }
}
