// Stand-in for the maker's namespace Dial.Infrastructure.Reflection: the code only imports it.
namespace Dial.Infrastructure.Reflection
{
    internal static class InfrastructureReflectionNamespace
    {
    }
}
