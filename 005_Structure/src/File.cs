using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A stored file: a node of type File linked to a FileName row, which points to the
    /// FileContent row holding the bytes. Content is kept once per checksum, so setting
    /// BinaryContent recomputes the checksum (MD5, lower-case hex).
    /// </summary>
    [Serializable]
    public class File : BasicObject, ICloneable
    {
        private byte[] m_BinaryContent;

        public File()
        {
            NodeType = (int)NodeTypes.File;
            FileNameID = -1;
            FileContentID = -1;
        }

        /// <summary>
        /// Names the file after the last part of the path; the content is not read.
        /// </summary>
        public File(string path) : this()
        {
            FileName = Path.GetFileName(path);
        }

        public File(byte[] binaryContent) : this()
        {
            BinaryContent = binaryContent;
        }

        public int FileNameID { get; set; }

        public int FileContentID { get; set; }

        public string FileName { get; set; }

        public string Checksum { get; set; }

        public int FileCategory { get; set; }

        public byte[] BinaryContent
        {
            get { return m_BinaryContent; }
            set
            {
                m_BinaryContent = value;
                if (value != null)
                {
                    Checksum = GetChecksum(value);
                }
            }
        }

        public string InternalName
        {
            get { return GetDialDefinedInfoValue(InfoTypes.InternalName, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.InternalName, value); }
        }

        public int LanguageID
        {
            get { return (int)GetDialDefinedInfoValue(InfoTypes.LanguageID, 0.0); }
            set { SetDialDefinedInfoValue(InfoTypes.LanguageID, (double)value); }
        }

        private static string GetChecksum(byte[] content)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(content))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();

            formatter.Serialize(stream, this);
            stream.Position = 0;
            object clone = formatter.Deserialize(stream);

            stream.Close();

            return clone;
        }
    }
}
