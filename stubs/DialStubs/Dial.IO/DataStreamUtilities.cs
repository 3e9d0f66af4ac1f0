// Stand-in for the maker's stream helpers Dial.IO.DataStreamUtilities: turns the bytes of a file
// from the update server back into the object. The update server stand-in (stubs/UpdateServer) holds
// XML written by the XmlSerializer, the format the updater reads too; the root element names the type,
// one of the update library's stand-in types beside this class (Dial.Catalogues.Update).
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Dial.IO
{
    public static class DataStreamUtilities
    {
        /// <summary>
        /// Reads XmlSerializer XML whose root element is the name of a public type of this assembly.
        /// Throws SerializationException when the bytes are no such XML.
        /// </summary>
        public static object Deserialize(byte[] data)
        {
            try
            {
                var document = new XmlDocument { XmlResolver = null };
                using (var stream = new MemoryStream(data))
                {
                    document.Load(stream);
                }

                string typeName = document.DocumentElement.LocalName;
                Type type = typeof(DataStreamUtilities).Assembly.GetExportedTypes().FirstOrDefault(x => x.Name == typeName);
                if (type == null)
                {
                    throw new SerializationException("No type is named like the root element " + typeName);
                }

                return new XmlSerializer(type).Deserialize(new XmlNodeReader(document));
            }
            catch (XmlException e)
            {
                throw new SerializationException(e.Message, e);
            }
            catch (InvalidOperationException e)
            {
                throw new SerializationException(e.Message, e);
            }
        }
    }
}
