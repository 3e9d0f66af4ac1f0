using System;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// Mounting Node
    /// </summary>
    [Serializable]
    public class Mounting : BasicObject, IComparable<Mounting>
    {
        #region Fields

        private double m_DefaultDistance;
        private int m_DialuxMountingType;
        /// <summary>
        /// New mountings start as dial-defined.
        /// </summary>
        private int m_DialDefined = (int)DialDefinedInformationTypes.DialDefined;
        private double m_MountingHeight;
        /// <summary>
        /// -1 marks an entry that has no internal ID assigned yet.
        /// </summary>
        private int m_MountingInfoID = -1;
        private int m_MountingType;

        #endregion

        #region Properties

        /// <summary>
        /// Locked by Dial
        /// </summary>
        public int DialDefined
        {
            get { return m_DialDefined; }
            set { m_DialDefined = value; }
        }

        /// <summary>
        /// Internal ID
        /// </summary>
        public int MountingInfoID
        {
            get { return m_MountingInfoID; }
            set { m_MountingInfoID = value; }
        }

        /// <summary>
        /// Mounting Type ID
        /// </summary>
        public int MountingType
        {
            get { return m_MountingType; }
            set { m_MountingType = value; }
        }

        /// <summary>
        /// Mounting height (Unit: Meter)
        /// </summary>
        public double MountingHeight
        {
            get { return m_MountingHeight; }
            set { m_MountingHeight = value; }
        }

        /// <summary>
        /// Distance to the next row (singe mounting: 0, Unit: Meter)
        /// </summary>
        public double DefaultDistance
        {
            get { return m_DefaultDistance; }
            set { m_DefaultDistance = value; }
        }

        /// <summary>
        /// Dialux Mounting Type
        ///<remarks>This info is not supported any more. Please use following infos only:
        /// DefaultDistance, DefaultHeight, SortNb, MountingType, Name</remarks>
        /// </summary>
        public int DialuxMountingType
        {
            get { return m_DialuxMountingType; }
            set { m_DialuxMountingType = value; }
        }

        #endregion

        #region Methods

        #region IComparable<Mounting> Members

        /// <summary>
        /// Orders by sort number only; two mountings with equal SortNo compare as equal. A null
        /// argument throws here.
        /// </summary>
        public int CompareTo(Mounting other)
        {
            return this.SortNo.CompareTo(other.SortNo);
        }

        #endregion

        #endregion
    }
}
