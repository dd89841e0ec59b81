/*
 * Holds a window handle and two flags as plain settable properties with no validation, starting
 * from a zero handle and both flags false.
 */
using System;

namespace VelnoLin.Infrastructure.Core.Processes
{
    public class WindowDescriptor
    {
        private nint HwndValue;
        private bool IsMaximizedValue;
        private bool SecondWindowFoundValue;
        public WindowDescriptor()
        {
            // Assigning IntPtr.Zero to the nint property needs no conversion, since nint and
            // IntPtr are the same type.
            HWnd = IntPtr.Zero;
        }

        public nint HWnd 
        { 
            get => HwndValue; 
            set => HwndValue = value;
        }

        public bool IsMaximized 
        {
            get => IsMaximizedValue; 
            set => IsMaximizedValue = value;
        }

        public bool SecondWindowFound 
        { 
            get => SecondWindowFoundValue; 
            set => SecondWindowFoundValue = value;
        }
    }
}
