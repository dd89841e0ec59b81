using System.Configuration;

namespace VelnoLin
{
    /// <summary>
    /// Configures flags for FENTERIX.
    /// </summary>
    public class FenterixCommonConfiguration : ConfigurationSection
    {
        private static FenterixCommonConfiguration _section;
        private FenterixCommonConfiguration()
        {
        }

        /// <summary>
        /// Read once and cached; when the "FenterixCommon" section is absent a default instance is used,
        /// so AllowMultipleInstances is false.
        /// </summary>
        public static FenterixCommonConfiguration Section => _section ?? (_section = ConfigurationManager.GetSection("FenterixCommon") as FenterixCommonConfiguration ?? new FenterixCommonConfiguration());

        /// <summary>
        /// Optional; when omitted, a second copy of the application is refused at startup.
        /// </summary>
        [ConfigurationProperty("AllowMultipleInstances", IsRequired = false, DefaultValue = "false")]
        public bool AllowMultipleInstances
        {
            get { return (bool) this["AllowMultipleInstances"]; }
            set { this["AllowMultipleInstances"] = value; }
        }
    }
}
