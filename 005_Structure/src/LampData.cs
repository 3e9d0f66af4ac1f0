/*
 * Serializable choice of a lamp or module together with its equipment and an optional ID. Ordering
 * compares the equipment first, then puts the entry that uses its equipment's standard lamp ahead
 * of one that does not.
 */
using System;

namespace Structure
{
    [Serializable]
    public class LampData : IComparable<LampData>
    {
        #region Variables

        private int m_OptionalID = -1;
        private int m_GeoCombiID = -1;
        private LampGeometry m_Lamp;
        private Equipment m_Equip;
        private Module m_Module;
        #endregion

        #region Properties

        public int GeoCombiID
        {
            get { return m_GeoCombiID; }
            set { m_GeoCombiID = value; }
        }

        public LampGeometry Lamp
        {
            get { return m_Lamp; }
            set { m_Lamp = value; }
        }

        public Equipment Equip
        {
            get { return m_Equip; }
            set { m_Equip = value; }
        }

        public int OptionalID
        {
            get { return m_OptionalID; }
            set { m_OptionalID = value; }
        }

        public Module Module
        {
            get { return m_Module; }
            set { m_Module = value; }
        }
        #endregion

        #region IComparable<LampData> Member

        public int CompareTo(LampData other)
        {
            try
            {
                int i = Equip.CompareTo(other.Equip);
                if (i == 0)
                {
                    // Int32.MaxValue is kept when neither a lamp nor a module is set; when both
                    // are set, the module ID overrides the lamp ID.
                    int c_ec = Int32.MaxValue;
                    int d_ec = Int32.MaxValue;

                    if (Lamp != null)
                        c_ec = Lamp.ID;

                    if (Module != null)
                        c_ec = Module.ID;

                    if (other.Lamp != null)
                        d_ec = other.Lamp.ID;

                    if (other.Module != null)
                        d_ec = other.Module.ID;

                    // With equal equipment, the side whose ID matches its StandardLampID sorts
                    // first. For example, StandardLampID 7 with this Lamp.ID 7 and the other's 9
                    // gives -1; when both sides match or neither does, i stays 0.
                    if (Equip.StandardLampID == c_ec && other.Equip.StandardLampID != d_ec)
                        i = -1;
                    else if (Equip.StandardLampID != c_ec && other.Equip.StandardLampID == d_ec)
                        i = 1;
                }
                return i;
            }
            catch
            {
                return 0;
            }
        }
        #endregion
    }
}
