/*
 * Read-only bundle of values that are all set once through the constructor. It holds the case and
 * light-emitting surface sizes, a shape ID, the heights in the C0, C90, C180 and C270 planes, the
 * lamp count, the total load, an image, an error flag, a distribution type ID and the lamp name.
 */
using System.Drawing;

namespace Structure
{
    public class LdcData
    {
        /// <summary>
        /// The parameter order differs from the property order, since lumDistTypeId and lampName
        /// come last, after image; callers that pass arguments by position must follow this list.
        /// </summary>
        public LdcData(
            double caseSizeX, double caseSizeY, double caseSizeZ, 
            double leoSizeX, double leoSizeY, double leoSizeZ, 
            int shape2DId, 
            double c0Height, double c90Height, double c180Height, double c270Height,
            int nrLamps, double totalLoad, bool hasError, Image image,
            int lumDistTypeId, string lampName)
        {
            CaseSizeX = caseSizeX;
            CaseSizeY = caseSizeY;
            CaseSizeZ = caseSizeZ;
            LeoSizeX = leoSizeX;
            LeoSizeY = leoSizeY;
            LeoSizeZ = leoSizeZ;
            Shape2DId = shape2DId;
            LumDistTypeId = lumDistTypeId;
            C0Height = c0Height;
            C90Height = c90Height;
            C180Height = c180Height;
            C270Height = c270Height;
            LampName = lampName;
            NrLamps = nrLamps;
            TotalLoad = totalLoad;
            Image = image;
            HasError = hasError;
        }

        public int LumDistTypeId { get; private set; }

        /// <summary>
        /// The error flag is only carried here; nothing in this class checks the other values
        /// against it.
        /// </summary>
        public bool HasError { get; private set; }

        public double CaseSizeX { get; private set; }

        public double CaseSizeY { get; private set; }

        public double CaseSizeZ { get; private set; }

        public double LeoSizeX { get; private set; }

        public double LeoSizeY { get; private set; }

        public double LeoSizeZ { get; private set; }

        public int Shape2DId { get; private set; }

        public double C0Height { get; private set; }

        public double C90Height { get; private set; }

        public double C180Height { get; private set; }

        public double C270Height { get; private set; }

        public int NrLamps { get; private set; }

        public double TotalLoad { get; private set; }

        /// <summary>
        /// The image is held by reference, and this class never disposes it.
        /// </summary>
        public Image Image { get; private set; }

        public string LampName { get; private set; }
    }
}
