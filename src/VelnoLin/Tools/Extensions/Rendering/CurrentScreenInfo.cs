using System;
using System.Drawing;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// The resolution of the screen, read once from the desktop's graphics; where none can be read, the WPF default
    /// of <see cref="DefaultScreenInfo.SCREEN_RESOLUTION_IN_DPI"/>.
    /// </summary>
    public class CurrentScreenInfo : ICurrentScreenInfo
    {
        public CurrentScreenInfo()
        {
            DpiX = DpiY = DefaultScreenInfo.SCREEN_RESOLUTION_IN_DPI;
            try
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    DpiX = graphics.DpiX;
                    DpiY = graphics.DpiY;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is TypeInitializationException || e is DllNotFoundException || e is OutOfMemoryException)
            {
            }
        }

        public double ResolutionInDpi => DpiX;

        public double DpiX { get; }

        public double DpiY { get; }
    }
}
