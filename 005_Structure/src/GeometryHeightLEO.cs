/*
 * Holds four height values, one per direction labelled C0, C90, C180 and C270, plus an ID, as a
 * serializable record whose properties pass values straight through to their fields.
 */
using System;



namespace Structure
{
    /// <summary>
    /// Высота светодиодов. Если задано нулевое значение поля, то высота светодиодов не была определена.
    /// (При экспорте файлов значения по умолчанию не  будут прописаны).
    /// </summary>
    [Serializable]
    public class GeometryHeightLEO
    {
        /// <summary>
        /// ID starts at -1 while the four heights start at 0, which by the class comment marks each
        /// height as not yet determined, so a real height of 0 cannot be told apart from an unset
        /// one.
        /// </summary>
        private int m_ID = -1;

        private double m_HeightC0;

        private double m_HeightC180;

        private double m_HeightC270;

        private double m_HeightC90;

        public GeometryHeightLEO()
        {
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

        public double HeightC0
        {
            get
            {
                return m_HeightC0;
            }
            set
            {
                m_HeightC0 = value;
            }
        }

        public double HeightC90
        {
            get
            {
                return m_HeightC90;
            }
            set
            {
                m_HeightC90 = value;
            }
        }

        public double HeightC180
        {
            get
            {
                return m_HeightC180;
            }
            set
            {
                m_HeightC180 = value;
            }
        }

        public double HeightC270
        {
            get
            {
                return m_HeightC270;
            }
            set
            {
                m_HeightC270 = value;
            }
        }
    }
}
