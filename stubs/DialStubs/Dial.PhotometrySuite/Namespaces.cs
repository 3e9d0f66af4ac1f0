// Stands for the parts of the maker's photometry library that 005 and 006 only import (namespaces
// written without "Dial.") and the equipment type 006 names in a using alias. Nothing of them is
// called; each namespace holds one empty internal class only so that it exists.
namespace PhotometrySuite.Core.Model.Light.Equipment
{
    public class SingleEquipment
    {
    }
}

namespace PhotometrySuite.Core.Structure
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace PhotometrySuite.Core.Output.WebPages
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace PhotometrySuite.Import.Parallelism
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace PhotometrySuite.Import.Access.Services
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace PhotometrySuite.Import.Interfaces
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace PhotometryEnums
{
    internal static class NamespacePlaceholder
    {
    }
}
