/*
 * Lists attribute value kinds with fixed integer codes zero through four.
 */
namespace Structure.LumSearchDataAccess.DataStructure
{
    public enum AttributeType
    {
        Tagged = 0,
        Numeric = 1,
        String = 2,
        Range = 3,
        MultipleNumeric = 4
    }
}
