// Stand-in for the host program's mounting types (Dial.Dialux.DialuxMountingType), the numbers the
// catalogue stores as a mounting's DialuxMountingType. The modes are powers of two: 4 and 64 are
// read as wall mountings, 16 (Suspended) has a default distance; None, Auto and Components come
// before all the modes the host program's old version knew.
namespace Dial.Dialux
{
    public enum DialuxMountingType
    {
        None = 0,
        Auto = 1,
        Components = 2,
        Suspended = 16
    }
}
