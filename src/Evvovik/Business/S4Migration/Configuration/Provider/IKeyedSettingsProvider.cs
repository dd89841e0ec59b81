/*
 * Declares a source of keyed settings that can also describe itself as a log message; out makes it
 * covariant in the settings type.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace Evvovik.Business.S4Migration.Configuration.Provider
{
    public interface IKeyedSettingsProvider<out TSettings> where TSettings : IKeyedSettings
    {
        IEnumerable<TSettings> GetSettings();
        string ToLogMessage();
    }
}
