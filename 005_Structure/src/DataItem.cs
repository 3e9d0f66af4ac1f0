/*
 * Pairs a list of LEO entries with a Geometry and orders items by that geometry's SortNo, so
 * sorting a list of DataItem uses the geometry sort number.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class DataItem : IComparable<DataItem>
    {
        private List<LEO> m_LEOList = new List<LEO>();

        private Geometry m_Geo;

        public List<LEO> LEOList
        {
            get { return m_LEOList; }
            set { m_LEOList = value; }
        }

        public Geometry Geo
        {
            get { return m_Geo; }
            set { m_Geo = value; }
        }

        public int CompareTo(DataItem other)
        {
            int tmpInt;

            // Any exception here, such as Geo being null on this or the other item, makes the two
            // items compare as equal (0) rather than breaking the sort.
            try
            {
                tmpInt = Geo.SortNo;
                tmpInt = tmpInt.CompareTo(other.Geo.SortNo);
            }
            catch
            {
                tmpInt = 0;
            }

            return tmpInt;
        }
    }
}
