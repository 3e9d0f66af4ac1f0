/*
 * Possible outcomes of a periphery check; Unknown, the default value, also marks checks that
 * threw.
 */
namespace Dial.Catalogues.PeripheryObserver
{
    public enum PeripheryState
    {
        Unknown,
        Active,
        Inactive
    }
}
