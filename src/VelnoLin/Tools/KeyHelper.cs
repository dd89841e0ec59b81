using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VelnoLin.Tools
{
    public abstract class KeyHelper
    {
        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(int uCode, uint uMapType);

        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint idThread);

        [DllImport("user32.dll")]
        private static extern int ToUnicodeEx(int wVirtKey, uint wScanCode, byte[] lpKeyState,
            [Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags, IntPtr dwhkl);

        /// <summary>
        /// Returns the character(s) the key would type under the current keyboard state and layout,
        /// or an empty string if the state can't be read.
        /// </summary>
        public static string VirtualKeyCodeToUnicode(int virtualKeyCode)
        {
            var scanCode = MapVirtualKey(virtualKeyCode, 0);
            // Thread id 0 takes the calling thread's layout.
            var keyboardLayout = GetKeyboardLayout(0);
            var sb = new StringBuilder(8);
            byte[] arrBoard;
            // The state array carries modifiers such as Shift, so one key can yield different
            // characters.
            if (GetKeyboardState(arrBoard = new byte[0xFF]))
                ToUnicodeEx(virtualKeyCode, scanCode, arrBoard, sb, sb.Capacity, 0, keyboardLayout);
            else
                return string.Empty;
            return sb.ToString();
        }
    }
}
