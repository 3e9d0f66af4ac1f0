// Namespaces that files of the suite import but that hold none of the types those files use; a
// namespace exists only with a type in it, so each gets one empty internal marker class.

namespace Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace Structure_Enums
{
    internal static class NamespaceMarker
    {
    }
}

namespace StructureExceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Structure.StructUtils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Structure.Configuration
{
    internal static class NamespaceMarker
    {
    }
}

namespace Structure.Business_Object
{
    internal static class NamespaceMarker
    {
    }
}

namespace Structure.LUMsearchManufFeatures.Core
{
    internal static class NamespaceMarker
    {
    }
}
