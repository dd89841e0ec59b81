using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Presentation.MediaManagement.Configuration
{
    /// <summary>
    /// Configuration section of the media management screens, read once per process from the
    /// application configuration.
    /// </summary>
    public static class MediaManagementConfiguration
    {
        static MediaManagementConfiguration()
        {
            // Defaults to false when the section or the key is absent.
            IsHardwareAccelerationEnabled = (ConfigurationManager.GetSection("MediaManagementConfiguration") as NameValueCollection).GetConfigurationValue("IsHardwareAccelerationEnabled", false);
        }

        /// <summary>
        /// When set, the process render mode is left to WPF and never switched to software rendering.
        /// </summary>
        public static bool IsHardwareAccelerationEnabled { get; }
    }
}
