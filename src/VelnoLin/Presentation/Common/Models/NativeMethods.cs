using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace VelnoLin.Presentation.Common.Models
{
    /// <summary>
    /// The user32 calls the window tools make.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT Reserved;
            public POINT MaxSize;
            public POINT MaxPosition;
            public POINT MinTrackSize;
            public POINT MaxTrackSize;
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// Size of the window's client area in pixels; false when the window has no handle.
        /// </summary>
        internal static bool GetClientSize(IntPtr hWnd, out Size size)
        {
            size = Size.Empty;
            if (hWnd == IntPtr.Zero || !GetClientRect(hWnd, out var rect))
                return false;

            size = new Size(rect.Right - rect.Left, rect.Bottom - rect.Top);
            return true;
        }

        /// <summary>
        /// Position and size of a maximized window as the WM_GETMINMAXINFO message at lParam gives
        /// them.
        /// </summary>
        internal static Rect WmGetMinMaxInfo(IntPtr lParam)
        {
            var info = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            return new Rect(info.MaxPosition.X, info.MaxPosition.Y, info.MaxSize.X, info.MaxSize.Y);
        }
    }
}
