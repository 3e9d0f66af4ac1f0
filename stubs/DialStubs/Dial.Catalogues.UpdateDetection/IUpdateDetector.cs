// Stand-in for the maker's update detection library (Dial.Catalogues.UpdateDetection): the
// interface of a running update check that can be aborted.
namespace Dial.Catalogues.UpdateDetection
{
    public interface IUpdateDetector
    {
        void AbortUpdateCheck();
    }
}
