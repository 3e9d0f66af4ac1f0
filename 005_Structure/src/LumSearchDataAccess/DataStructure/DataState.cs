/*
 * Enumerates the states held by an article attribute's DataState property.
 */
namespace Structure.LumSearchDataAccess.DataStructure
{
    public enum DataState
    {
        Empty,
        Unchanged,
        UnconfirmedChange,
        ConfirmedChange,
        MultipleValues
    }
}
