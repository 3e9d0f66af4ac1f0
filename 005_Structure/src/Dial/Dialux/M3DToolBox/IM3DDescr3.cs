/*
 * Declares a COM interop interface that extends IM3DDescr2 with two properties returning IDispatch
 * objects and a method that loads data passed as a VARIANT.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dial.Dialux.M3DToolBox
{
    [Guid("2E3812AC-FA0B-4316-98FD-FE674EB82C8C")]
    [ComImport]
    [TypeIdentifier]
    public interface IM3DDescr3 : IM3DDescr2
    {
        [DispId(1)]
        object LEODescrs { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(3)]
        object Previews { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        /// <summary>
        /// pData is marshalled as a VARIANT by reference, so the COM side receives a pointer to the
        /// caller's value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void LoadSafeArray([In, MarshalAs(UnmanagedType.Struct)] ref object pData);
    }
}
