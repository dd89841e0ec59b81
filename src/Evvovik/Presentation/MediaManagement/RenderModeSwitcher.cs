using System.Windows.Interop;
using System.Windows.Media;
using Evvovik.Presentation.MediaManagement.Configuration;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Counts rendering tokens for the whole process and sets the WPF process render mode from that
    /// count.
    /// </summary>
    internal static class RenderModeSwitcher
    {
        private static readonly object _switchLock = new object();
        private static int _switchCounter;

        /// <summary>
        /// Each call must be matched by a remove, because the count alone decides the render mode.
        /// </summary>
        public static void AddEnableHardwareRenderingTocken()
        {
            lock (_switchLock)
            {
                _switchCounter++;
                UpdateState();
            }
        }

        public static void RemoveEnableHardwareRenderingTocken()
        {
            lock (_switchLock)
            {
                _switchCounter--;
                UpdateState();
            }
        }

        private static void UpdateState()
        {
            // When hardware acceleration is enabled in the configuration, the process mode is
            // never changed here.
            if (MediaManagementConfiguration.IsHardwareAccelerationEnabled)
            {
                return;
            }

            // A count of zero or less selects software rendering. For example, from 0 one add
            // gives 1, which means Default, and a later remove gives 0, which means SoftwareOnly.
            RenderOptions.ProcessRenderMode = _switchCounter <= 0
                ? RenderMode.SoftwareOnly
                : RenderMode.Default;
        }
    }
}
