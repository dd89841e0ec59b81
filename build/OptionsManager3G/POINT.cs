/*
 * Two 32-bit integers laid out X then Y, for passing to native code.
 */
using System.Runtime.InteropServices;

namespace SIDEXISNG {
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT {
        public int X;
        public int Y;

        public POINT(int x, int y) {
            X = x;
            Y = y;
        }
    }
}
