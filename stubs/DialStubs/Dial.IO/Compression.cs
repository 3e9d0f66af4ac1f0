// Stand-in for the maker's namespace Dial.IO.Compression: the code only imports it.
namespace Dial.IO.Compression
{
    internal static class CompressionNamespace
    {
    }
}
