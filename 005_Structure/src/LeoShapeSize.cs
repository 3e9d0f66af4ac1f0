/*
 * Shape ID plus decimal dimensions; which of X, Y, Z, width, length and diameter apply is left to
 * the code that uses it.
 */
namespace Structure
{
    public class LeoShapeSize
    {
        public int Shape2DId { get; set; }

        public decimal X { get; set; }

        public decimal Y { get; set; }

        public decimal Z { get; set; }

        public decimal Width { get; set; }

        public decimal Length { get; set; }

        public decimal Diameter { get; set; }
    }
}
