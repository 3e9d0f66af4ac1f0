/*
 * Declares a COM interop collection whose enumerator is bridged to .NET, so a foreach over it
 * walks the COM collection. DefaultMember("Item") marks Item as the default member.
 */
using System.Collections;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dial.Dialux.M3DToolBox
{
    [Guid("D3162C97-DE97-11D1-B6C8-204C4F4F5020")]
    [DefaultMember("Item")]
    [ComImport]
    [TypeIdentifier]
    public interface IStaticCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, and the custom marshaler wraps the returned COM
        /// IEnumVARIANT as a .NET IEnumerator.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }
}
