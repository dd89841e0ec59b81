using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    /// <summary>
    /// Provides configuration without influence of specific configuration storage.
    /// </summary>
    public interface ISettingsProvider<out TSettings> where TSettings : ISettings
    {
        /// <summary>
        /// Gets the settings.
        /// </summary>
        TSettings GetSettings();

        /// <summary>
        /// Obtains the settings as log message.
        /// </summary>
        string ToLogMessage();
    }
}
