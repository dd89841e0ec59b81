/*
 * Declares the COM IClassFactory interface by its well-known IID so managed code can call a native
 * class factory through its IUnknown-based vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace SIDEXISNG
{
    /// <summary>
    /// IClassFactory interface.
    /// </summary>
    [ComImport, Guid("00000001-0000-0000-C000-000000000046"),
        ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

    internal interface IClassFactory
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so callers must check it.
        /// </summary>
        [PreserveSig]
        int CreateInstance(IntPtr pointerToUnknownOuter, ref Guid riid, out IntPtr pointerToInterfacePointer);

        [PreserveSig]
        int LockServer(bool lockServer);
    }
}
