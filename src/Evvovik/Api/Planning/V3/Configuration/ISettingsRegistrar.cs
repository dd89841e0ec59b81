/*
 * Contract that accepts one settings section configuration per Register call.
 */
using Evvovik.Api.Planning.V3.Configuration;

namespace Evvovik.Api.Planning.V3.Configuration {
  public interface ISettingsRegistrar {
    void Register(SettingsSectionConfiguration settingsSectionConfiguration);
  }
}
