/*
 * Channel node: it sets its NodeType on construction, sorts by SortNo, and keeps an internal name
 * and per-language display names as dial-defined entries. Its geometries live in one list, and
 * Lamp and Equipment are views into it. Each getter returns the first non-null element of its
 * type, and each setter overwrites that element in place or appends when there is none.
 */
using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure
{
    [Serializable]
    public class Channel : BasicFilesObject, IComparable<Channel>
    {
        #region data

        private List<Geometry> m_Geometries = new List<Geometry>();

        #endregion

        #region construction

        public Channel()
            : base()
        {
            NodeType = (int)NodeTypes.ChannelType;
        }

        #endregion

        #region methods

        /// <summary>
        /// Compares the truncated SortNo values, so 2 sorts before 3 and equal numbers give 0; any
        /// exception, such as a null other, also gives 0 instead of propagating.
        /// </summary>
        public int CompareTo(Channel other)
        {
            int result;
            try
            {
                result = SortNo;
                result = result.CompareTo(other.SortNo);
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        #region DisplayName
        public void SetDisplayName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.ChannelDisplayName, langID, name);
        }
        public string GetDisplayName(int langID)
        {
            // Returns string.Empty when the first display-name entry has neither Content nor a
            // translation for langID; no other language is tried.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.ChannelDisplayName, langID);
        }

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Replacing the list also changes what Lamp and Equipment return.
        /// </summary>
        public List<Geometry> Geometries
        {
            get { return m_Geometries; }
            set { m_Geometries = value; }
        }

        public string InternalName
        {
            get { return (GetDialDefinedInfoValue(InfoTypes.InternalName, string.Empty)); }
            set { SetDialDefinedInfoValue(InfoTypes.InternalName, value); }
        }

        public LampGeometry Lamp
        {
            get 
            {
                foreach (Geometry geom in m_Geometries)
                {
                    if (geom != null && geom is LampGeometry)
                    {
                        return (LampGeometry)geom;
                    }
                }
                return null;
            }
            // Setting null overwrites an existing lamp slot with null, after which the getter
            // skips it and returns null; when no lamp is present, a null element is appended.
            set
            {
                bool found = false;
                for (int i = 0; i < m_Geometries.Count; i++)
                {
                    Geometry geom = m_Geometries[i];
                    if (geom != null && geom is LampGeometry)
                    {
                        m_Geometries[i] = (Geometry)value;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    if (m_Geometries == null)
                    {
                        m_Geometries = new List<Geometry>();
                    }
                    m_Geometries.Add((Geometry)value);
                }
            }
        }

        /// <summary>
        /// Same slot logic as Lamp, applied to the first Equipment element.
        /// </summary>
        public Equipment Equipment
        {
            get
            {
                foreach (Geometry geom in m_Geometries)
                {
                    if (geom != null && geom is Equipment)
                    {
                        return (Equipment)geom;
                    }
                }
                return null;
            }
            set
            {
                bool found = false;
                for (int i = 0; i < m_Geometries.Count; i++)
                {
                    Geometry geom = m_Geometries[i];
                    if (geom != null && geom is Equipment)
                    {
                        m_Geometries[i] = (Geometry)value;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    if (m_Geometries == null)
                    {
                        m_Geometries = new List<Geometry>();
                    }
                    m_Geometries.Add((Geometry)value);
                }
            }
        }

        #endregion
    }
}
