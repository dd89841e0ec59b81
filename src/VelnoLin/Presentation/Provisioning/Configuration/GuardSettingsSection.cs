using System.Configuration;

namespace VelnoLin.Presentation.Provisioning.Configuration
{
    /// <summary>
    /// Configuration section for guard settings.
    /// </summary>
    /// <seealso cref="System.Configuration.ConfigurationSection" />
    public class GuardSettingsSection : ConfigurationSection
    {
        /// <summary>
        /// Gets the settings.
        /// </summary>
        public static readonly GuardSettingsSection Settings = (GuardSettingsSection)ConfigurationManager.GetSection("guardSettings");

        /// <summary>
        /// Gets the retry period in seconds.
        /// </summary>
        [ConfigurationProperty("retryPeriodInSeconds", DefaultValue = 90)]
        public int RetryPeriodInSeconds
        {
            get
            {
                try
                {
                    // A missing or unreadable value falls back to the default rather than throwing
                    // from this getter.
                    return (int)this["retryPeriodInSeconds"];
                }
                catch
                {
                    // Used whenever the setting cannot be read as an int.
                    return 90;
                }
            }            
        }
    }
}
