/*
 * Pairs Min and Max doubles in a mutable struct that is copied on assignment.
 */
namespace Structure.LumSearchDataAccess.DataStructure
{
    public struct RangeValue
    {
        public double Min;
        public double Max;
    }
}
