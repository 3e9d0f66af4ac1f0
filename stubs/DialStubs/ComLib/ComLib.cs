// Stand-in for the namespaces ComLib and ComLib.Arguments: the code only imports them.
namespace ComLib
{
    internal static class ComLibNamespace
    {
    }
}

namespace ComLib.Arguments
{
    internal static class ArgumentsNamespace
    {
    }
}
