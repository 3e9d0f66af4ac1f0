/*
 * Named geometry for one light-emitting surface: a shape ID and arrays for size, position and
 * rotation, all of which can be set after construction.
 */
namespace Structure
{
    public class LeoGeometryValues
    {
        public LeoGeometryValues(string leoName)
        {
            LeoName = leoName;
        }

        public string LeoName { get; set; }

        public int Shape2DId { get; set; }

        /// <summary>
        /// The arrays start as null, and their lengths are not checked here.
        /// </summary>
        public double[] Size { get; set; }

        public double[] Position { get; set; }

        public double[] Rotation { get; set; }
    }
}
