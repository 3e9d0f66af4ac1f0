// Stand-in for the maker's file helpers Dial.IO.FileUtilities: reads and writes whole files and
// writes an object to a file with the BinaryFormatter (read back with ToCurrentAssemblySerializationBinder).
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Dial.IO
{
    public static class FileUtilities
    {
        public static byte[] FileToBytes(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        public static void BytesToFile(byte[] bytes, string fileName)
        {
            File.WriteAllBytes(fileName, bytes);
        }

        public static void Serialize(object value, string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(stream, value);
            }
        }
    }
}
