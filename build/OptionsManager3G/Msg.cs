/*
 * Mirrors the Win32 MSG structure field by field, keeping its order for interop layout.
 */
using System;
#pragma warning disable 1591

namespace SIDEXISNG
{
    internal struct Msg
    {
        public IntPtr HandleToWindow;
        public UInt32 Message;
        public IntPtr TheWParam;
        public IntPtr TheLParam;
        public UInt32 Time;
        public POINT Point;
    }
}
