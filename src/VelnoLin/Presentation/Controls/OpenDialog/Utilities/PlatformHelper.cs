using System;

namespace VelnoLin.Presentation.Controls.OpenDialog.Utilities
{
    /// <summary>
    ///     Helper class for OS / Platform detection
    /// </summary>
    internal static class PlatformHelper
    {
        /// <summary>
        ///     Returns true if current OS is >= Windows 7
        /// </summary>
        internal static bool IsMinWin7
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    var win7 = new Version(6, 1);
                    // Any NT version at or above 6.1 counts, so 6.2 and 10.0 also return true.
                    // Non-NT platforms always return false.
                    if (Environment.OSVersion.Version.CompareTo(win7) >= 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
