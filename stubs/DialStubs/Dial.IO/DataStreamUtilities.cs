// Stand-in for the maker's stream helpers Dial.IO.DataStreamUtilities: turns bytes written by the
// BinaryFormatter back into the object, binding its types to the assemblies loaded now.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Dial.IO
{
    public static class DataStreamUtilities
    {
        public static object Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return new BinaryFormatter { Binder = new ToCurrentAssemblySerializationBinder() }.Deserialize(stream);
            }
        }
    }
}
