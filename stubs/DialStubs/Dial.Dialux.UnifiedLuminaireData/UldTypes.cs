// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): its value
// types and constants. Sizes and positions are in metres, rotations in degrees.
namespace Dial.Dialux.UnifiedLuminaireData
{
    public struct tagVec3D
    {
        public double m_X;
        public double m_Y;
        public double m_Z;
    }

    /// <summary>
    /// Shapes of a light-emitting surface, as the int the LEO's Shape2D holds. 1 (rectangle) and
    /// 2 (round) are the values the catalogue's geometry uses as well.
    /// </summary>
    public static class Shape2DType
    {
        public const int L2DTYPE_NONE = 0;
        public const int L2DTYPE_RECTANGLE = 1;
        public const int L2DTYPE_ROUND = 2;
        public const int L2DTYPE_HEMISPHERE = 3;
    }

    /// <summary>
    /// Case shapes of a data item (its Shape3D). The catalogue reads 2, 8, 16, 32 and 128 as round
    /// cases; Sphere is the one round in every mounting.
    /// </summary>
    public enum Shape3D
    {
        Square = 1,
        Triangle = 4,
        Sphere = 8,
        Hexagonal = 64
    }

    /// <summary>
    /// Classes of a light output ratio: below 10 %, between, above 90 %.
    /// </summary>
    public enum EtaTypes
    {
        Small = 0,
        Medium = 1,
        Big = 2
    }

    public enum tagSpectrumType
    {
        TYPE_TL_VT_SPECTRUM = 0
    }

    /// <summary>
    /// A spectrum on the ULD grid: 81 values from 380 nm to 780 nm in steps of 5 nm.
    /// </summary>
    public struct _SPECTRUM
    {
        public double[] Values;
        public tagSpectrumType Type;
    }
}
