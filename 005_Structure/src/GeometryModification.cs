/*
 * A plain parameter record for one axis modification of a geometry. It holds the axis number, an
 * angle range with a step, a default angle and a basic angle, and a displacement range with the
 * current displacement. Geometry keeps one instance each in ModX, ModY and ModZ. Every setter
 * stores its value as given, so no ordering between MinAngle, DefaultAngle and MaxAngle, or
 * between the displacement bounds, is enforced here. All numeric fields start at 0.
 */
using System;

namespace Structure
{
    [Serializable]
    public class GeometryModification : BasicObject
    {
        private double m_MinAngle;
        private double m_MaxAngle;
        /// <summary>
        /// Stored as given. Zero and negative steps are accepted.
        /// </summary>
        private double m_Step;
        private double m_DefaultAngle;
        private double m_BasicAngle;
        private double m_MinDisplacement;
        private double m_MaxDisplacement;
        private double m_Displacement;
        /// <summary>
        /// The axis is a plain int with no validation. It starts at 0.
        /// </summary>
        private int m_Axis;

        public int Axis
        {
            get
            {
                return m_Axis;
            }
            set
            {
                m_Axis = value;
            }
        }

        public double MinAngle
        {
            get
            {
                return m_MinAngle;
            }
            set
            {
                m_MinAngle = value;
            }
        }

        public double MaxAngle
        {
            get
            {
                return m_MaxAngle;
            }
            set
            {
                m_MaxAngle = value;
            }
        }

        public double Step
        {
            get
            {
                return m_Step;
            }
            set
            {
                m_Step = value;
            }
        }

        public double DefaultAngle
        {
            get
            {
                return m_DefaultAngle;
            }
            set
            {
                m_DefaultAngle = value;
            }
        }

        public double BasicAngle
        {
            get
            {
                return m_BasicAngle;
            }
            set
            {
                m_BasicAngle = value;
            }
        }
        public double MinDisplacement
        {
            get
            {
                return m_MinDisplacement;
            }
            set
            {
                m_MinDisplacement = value;
            }
        }

        public double MaxDisplacement
        {
            get
            {
                return m_MaxDisplacement;
            }
            set
            {
                m_MaxDisplacement = value;
            }
        }

        public double Displacement
        {
            get
            {
                return m_Displacement;
            }
            set
            {
                m_Displacement = value;
            }
        }


    }
}
