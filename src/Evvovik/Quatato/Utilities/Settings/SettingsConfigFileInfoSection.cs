using System.Configuration;

namespace Evvovik.Quatato.Utilities.Settings {
    public class SettingsConfigFileInfoSection : ConfigurationSection {
        /// <summary>
        /// When the attribute is left out, the file is called "Evvovik.Settings.config".
        /// </summary>
        [ConfigurationProperty("fileName", DefaultValue = "Evvovik.Settings.config", IsRequired = false)]
        public string FileName {
            get { return (string)this["fileName"]; }
            set { this["fileName"] = value; }
        }
    } // SettingsConfigFileInfoSection
}
