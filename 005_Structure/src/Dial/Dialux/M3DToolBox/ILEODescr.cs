/*
 * Declares a COM interop interface for one item with a position, rotation, size, 2D shape code and
 * name. Each is a dispatch property whose getter and setter share one DispId, so COM sees them as
 * one property with get and put.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dial.Dialux.M3DToolBox
{
    [Guid("E6DBFB28-9AD2-4C1B-95AC-3B915ED0221C")]
    [ComImport]
    [TypeIdentifier]
    public interface ILEODescr
    {
        /// <summary>
        /// Position, Rotation and Size are marshalled as VARIANTs (UnmanagedType.Struct on object),
        /// so the COM side decides the runtime type of the value, and callers must inspect or cast
        /// it.
        /// </summary>
        [DispId(2)]
        object Position { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(3)]
        object Rotation { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(4)]
        object Size { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// Shape2D is a plain int with default marshalling and needs no MarshalAs.
        /// </summary>
        [DispId(5)]
        int Shape2D
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
            [param: In]
            set;
        }

        /// <summary>
        /// Name is passed as a BSTR both when read and when written.
        /// </summary>
        [DispId(6)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
