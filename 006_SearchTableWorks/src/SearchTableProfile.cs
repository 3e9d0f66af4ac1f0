/*
 * Stores which languages and which product part and category pairs a search table is built for,
 * along with its table type. Profiles are read with a BinaryFormatter, from a byte array or from a
 * file, and are saved through FileUtilities.Serialize. Streams that lack the table type field
 * still deserialize, because the field is optional and a deserializing callback sets it to
 * StandardType first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Dial.IO;
using Structure;

namespace SearchTableWorks
{
    [Serializable]
    public class SearchTableProfile
        {
        /// <summary>
        /// Marked optional, so streams without this field deserialize without error and keep the
        /// default set before the fields are filled.
        /// </summary>
        [OptionalField]
        private SearchTableWorksEnums.SearchTableType _searchTableType;

        private List<int> m_Languages;
        private List<KeyValuePair<SearchTableWorksEnums.ProductParts, SearchTableWorksEnums.SearchCategories>> m_Criteria;

		public List<int> Languages
			{
            get { return m_Languages; }
            set { m_Languages = value; }
			}

        public SearchTableWorksEnums.SearchTableType SearchTableType
            {
            get { return _searchTableType; }
            set { _searchTableType = value; }
            }

        public List<KeyValuePair<SearchTableWorksEnums.ProductParts, SearchTableWorksEnums.SearchCategories>> Criteria
            {
            get { return m_Criteria; }
            set { m_Criteria = value; }
            }

        public SearchTableProfile()
            {
            m_Criteria = new List<KeyValuePair<SearchTableWorksEnums.ProductParts, SearchTableWorksEnums.SearchCategories>>();
            // A new profile always starts with language 0 in its list.
            m_Languages = new List<int>{0};
            }

        public static SearchTableProfile CreateFromBinary(byte[] binaryContent)
            {
            // The binder is a SerializationBinder, so it picks the concrete types during
            // deserialization; the same binder is used when reading from a file.
            var bf = new BinaryFormatter { Binder = new ToCurrentAssemblySerializationBinder() };

            using (var mst = new MemoryStream(binaryContent))
                return (SearchTableProfile)bf.Deserialize(mst);
            }

        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="FileNotFoundException"></exception>
        public static SearchTableProfile CreateFromFile(string fileName)
            {
            // Rejects a name that is empty or only whitespace before checking whether the file
            // exists.
            if (string.IsNullOrEmpty(fileName.Trim())) throw new ArgumentNullException();
            if (!System.IO.File.Exists(fileName)) throw new FileNotFoundException();

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                BinaryFormatter bf = new BinaryFormatter { Binder = new ToCurrentAssemblySerializationBinder() };
                return (SearchTableProfile)bf.Deserialize(fs);
                }
            }

        public void SaveToFile(string fileName, bool overwrite)
            {
            // An existing file is deleted only when overwrite is true; otherwise an IOException
            // stops the save before anything is written.
            if (System.IO.File.Exists(fileName))
                {
                if (overwrite)
                    System.IO.File.Delete(fileName);
                else
                    throw new IOException("File already exists.");
                // Language 0 is added back here only on the existing-file path.
                if (!m_Languages.Contains(0))
                    m_Languages.Add(0);
                }

            FileUtilities.Serialize(this, fileName);
            }

        /// <summary>
        /// Keeps files of older versions readable, which hold no search table type.
        /// Called before deserialization sets the fields; sets the SearchTableType to its default value.
        /// </summary>
        /// <param name="sc"></param>
        [OnDeserializing]
        private void SetSearchTableTypeDefault(StreamingContext sc)
        {
            _searchTableType = SearchTableWorksEnums.SearchTableType.StandardType;
        }
    }
}
