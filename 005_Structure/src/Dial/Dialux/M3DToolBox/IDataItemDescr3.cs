/*
 * Declares a COM interop interface that extends IDataItemDescr2 with two dispatch properties. Each
 * call goes to the COM object through its DispId, and the MarshalAs attributes convert the values.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dial.Dialux.M3DToolBox
{
    [Guid("28D7BC70-2F3C-4AF4-AE2B-BE321BFB6B29")]
    [ComImport]
    [TypeIdentifier]
    public interface IDataItemDescr3 : IDataItemDescr2
    {
        /// <summary>
        /// Read-only. The value arrives as an IDispatch pointer wrapped in object, so callers must
        /// cast it or use late binding.
        /// </summary>
        [DispId(2)]
        object LEODescrs { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(4)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
