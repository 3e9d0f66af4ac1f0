/*
 * Holds the size and shape attributes of one geometry record: a type code, three extents, separate
 * 2D and 3D shape codes, a color value, an ID and two flags. Every property reads or writes its
 * backing field directly with no checks, so any value, including a negative size, is stored as
 * given.
 */
using System;
using System.Windows.Forms;
using Dial.IO;
using StructureEnums;





namespace Structure
{
    /// <summary>
    /// УЗ формы
    /// </summary>
    [Serializable]
    public class GeometryData
    {
        /// <summary>
        /// Because the class is Serializable, its private fields rather than its properties make up
        /// the serialized form, so renaming or retyping a field changes what stored data can be
        /// read back.
        /// </summary>
        private int m_GeometryTypeID;

        private bool m_Rotatable;

        private double m_SizeX;

        private double m_SizeY;

        private double m_SizeZ;

        private int m_Shape2D;

        private int m_Shape3D;

        /// <summary>
        /// Color starts at a fixed nonzero value and ID at -1 rather than 0, so a freshly built
        /// object differs from an all-zero one in these fields; IncludedInMeasurement starts true
        /// while Rotatable starts false.
        /// </summary>
        private int m_Color = 12632256;
        private int m_ID = -1;
        private bool m_IncludedInMeasurement = true;        

        public GeometryData()
        {
        }

        public int GeometryTypeID
        {
            get
            {
                return m_GeometryTypeID;
            }
            set
            {
                m_GeometryTypeID = value;
            }
        }

        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        public int Shape2D
        {
            get
            {
                return m_Shape2D;
            }
            set
            {
                m_Shape2D = value;
            }
        }

        public int Shape3D
        {
            get
            {
                return m_Shape3D;
            }
            set
            {
                m_Shape3D = value;
            }
        }

        public double SizeX
        {
            get
            {
                return m_SizeX;
            }
            set
            {
                m_SizeX = value;
            }
        }

        public double SizeY
        {
            get
            {
                return m_SizeY;
            }
            set
            {
                m_SizeY = value;
            }
        }

        public double SizeZ
        {
            get
            {
                return m_SizeZ;
            }
            set
            {
                m_SizeZ = value;
            }
        }

        public int Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
            }
        }

        public bool IncludedInMeasurement
        {
            get
            {
                return m_IncludedInMeasurement;
            }
            set
            {
                m_IncludedInMeasurement = value;
            }
        }

        public bool Rotatable
        {
            get
            {
                return m_Rotatable;
            }
            set
            {
                m_Rotatable = value;
            }
        }
    }
}
