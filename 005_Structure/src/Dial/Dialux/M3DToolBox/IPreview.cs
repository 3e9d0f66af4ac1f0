/*
 * Declares a COM interop interface with one method, DispId 4, that returns picture data as a
 * VARIANT wrapped in object, which callers must unpack themselves.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dial.Dialux.M3DToolBox
{
    [Guid("2AF1D4AF-B782-476D-9899-18F4F14D2429")]
    [ComImport]
    [TypeIdentifier]
    public interface IPreview
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        object SavePictureToSafearray();
    }
}
