/*
 * Serializable unit that ties a light-emitting surface geometry to one chosen lamp data and one
 * filter, with lists of optional alternatives for each. Copies come from a binary round trip
 * through memory, so every object it references must be serializable too. Instances sort by the
 * sort number of their surface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Structure
{
    [Serializable]
	public class LEO :ICloneable, IComparable<LEO>
    {
        #region Variables

        private List<LampData> m_LampDataOptionals = new List<LampData>();
        private List<Filter> m_FilterOptionals = new List<Filter>();
        private PhotometricGeometry m_LES = new PhotometricGeometry();
        private LampData m_LampData;
        /// <summary>
        /// Starts at -1 until a value is assigned.
        /// </summary>
        private int m_GeoCombiID = -1;
        private Filter m_Filter;
        #endregion

        #region Properties

        public int GeoCombiID
        {
            get { return m_GeoCombiID; }
            set { m_GeoCombiID = value; }
        }


        public PhotometricGeometry LightEmittingSurface
        {
            get { return m_LES; }
            set { m_LES = value; }
        }

        public LampData LampData
        {
            get { return m_LampData; }
            set { m_LampData = value; }
        }

        public List<LampData> LampDataOptionals
        {
            get { return m_LampDataOptionals; }
            set { m_LampDataOptionals = value; }
        }

        public List<Filter> FilterOptionals
        {
            get { return m_FilterOptionals; }
            set { m_FilterOptionals = value; }
        }

        public Filter Filter
        {
            get { return m_Filter; }
            set { m_Filter = value; }
        }
        #endregion

        #region ICloneable Member

        /// <summary>
        /// Makes a deep copy by serializing this object and everything it references into a memory
        /// stream, then deserializing a fresh graph; the caller casts the result back to LEO.
        /// </summary>
        public object Clone()
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();

            formatter.Serialize(stream, this);
            // Rewinding is required, otherwise Deserialize would start reading at the end of the
            // data just written.
            stream.Position = 0;
            object clone = formatter.Deserialize(stream);

            stream.Close();

            return clone;
        }
        #endregion

        #region IComparable<LEO> Member

        /// <summary>
        /// Compares the SortNo of both surfaces, so 2 against 5 gives a negative result. Any
        /// exception, such as a null other or a null surface on either side, makes the two count as
        /// equal (0).
        /// </summary>
        public int CompareTo(LEO other)
        {
            int returnValue;
            try
            {
                returnValue = LightEmittingSurface.SortNo;
                returnValue = returnValue.CompareTo(other.LightEmittingSurface.SortNo);
            }
            catch
            {
                returnValue = 0;
            }

            return returnValue;
        }
        #endregion
    }
}
