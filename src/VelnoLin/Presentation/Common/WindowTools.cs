/*
 * Keeps WPF windows placed on the virtual desktop by clamping them into view, stopping the top
 * edge from rising above a screen's working area, or parking them off-screen. It also changes
 * native style and reads native size data through the window handle, and looks screens up through
 * Windows Forms Screen by handle or by rounded point.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using VelnoLin.Presentation.Common.Models;

namespace VelnoLin.Presentation.Common
{
    public static class WindowTools
    {
        /// <summary>
        /// These are the Win32 style index and style bits, and only DisableAeroSnap uses them.
        /// </summary>
        private const int GwlStyle = -16;
        private const int WsOverlappedWindow = 0x00CF0000;
        private const int WsThickFrame = 0x00040000;

        /// <summary>
        /// Move the window within the overall screen space.
        /// </summary>
        public static void MoveWindowIntoView(this Window window)
        {
            // The window is pulled back only when more than half of it is past the bottom edge;
            // e.g. screen top 0, height 1080 and a 400-high window at Top 900 give 1100 > 1080, so
            // Top becomes 680.
            if (window.Top + window.Height / 2 > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                window.Top = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - window.Height;
            }

            if (window.Left + window.Width / 2 > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                window.Left = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - window.Width;
            }

            // The top and left checks run last, so a window larger than the virtual screen ends up
            // aligned to its top-left.
            if (window.Top < SystemParameters.VirtualScreenTop)
            {
                window.Top = SystemParameters.VirtualScreenTop;
            }

            if (window.Left < SystemParameters.VirtualScreenLeft)
            {
                window.Left = SystemParameters.VirtualScreenLeft;
            }
        }

        /// <summary>
        /// Keep the window's top edge from moving above the working area of the screens it is on.
        /// </summary>
        public static double CoerceWindowTop(this Window window, double newTop)
        {
            var currentScreen = GetScreenFrom(window);

            var currentScreenWorkingArea = currentScreen.WorkingArea;
            if (newTop < currentScreenWorkingArea.Y)
            {
                // The screens under both top corners at the proposed top are checked, so a corner
                // over a neighbouring screen whose working area starts higher can still permit the
                // move.
                var leftScreen = GetScreenFrom(window.Left, newTop);
                var rightScreen = GetScreenFrom(window.Left + window.Width, newTop);

                // When both corners are on the current screen, the top snaps to its working-area
                // top; e.g. a working-area Y of 40 and a proposed 10 give 40.
                if (leftScreen.Equals(rightScreen) && currentScreen.Equals(leftScreen))
                {
                    newTop = currentScreenWorkingArea.Y;
                }

                // both top corners would lie above the working area of their screens
                if (leftScreen.WorkingArea.Y > newTop && rightScreen.WorkingArea.Y > newTop)
                {
                    // The top also snaps when each corner would be above its own screen's working
                    // area.
                    newTop = currentScreenWorkingArea.Y;
                }
            }

            return newTop;
        }

        /// <summary>
        /// Move the window out of view so another can be placed.
        /// </summary>
        public static void MoveWindowOutOfView(this Window window, Size contentSize)
        {
            // This shifts the window up and left by the content size, so a window exactly that
            // size sits wholly above and left of the virtual screen.
            window.Top = SystemParameters.VirtualScreenTop - contentSize.Height;
            window.Left = SystemParameters.VirtualScreenLeft - contentSize.Width;
        }

        /// <summary>
        /// Applied: http://stackoverflow.com/questions/20226916/enable-window-aerosnap-with-windowstyle-none
        /// </summary>
        public static void DisableAeroSnap(Window window)
        {
            if (window == null)
                return;

            // Starting from 0 replaces the whole style: 0x00CF0000 XOR 0x00040000 gives
            // 0x00CB0000, which is the overlapped style without the thick-frame bit.
            int currentStyle = 0;
            currentStyle |= WsOverlappedWindow;
            currentStyle ^= WsThickFrame;
            NativeMethods.SetWindowLong(new WindowInteropHelper(window).Handle, GwlStyle, currentStyle);
        }

        public static System.Windows.Forms.Screen GetScreenFrom(Window window)
        {
            return System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }

        private static System.Windows.Forms.Screen GetScreenFrom(double x, double y)
        {
            // Math.Round uses banker's rounding by default, so 2.5 maps to 2 and 3.5 to 4.
            int screenX = (int)Math.Round(x);
            int screenY = (int) Math.Round(y);

            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(screenX, screenY));
        }

        public static bool GetClientSize(Window window, out Size size)
        {
            return NativeMethods.GetClientSize(new WindowInteropHelper(window).Handle, out size);
        }
        
        public static Rect GetCurrentScreenMaxPositionSize(IntPtr lParam)
        {
            return NativeMethods.WmGetMinMaxInfo(lParam);
        }
    }
}
