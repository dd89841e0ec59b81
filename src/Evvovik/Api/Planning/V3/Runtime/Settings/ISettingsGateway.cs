/*
 * Contract with one method that returns an ISystemSettings.
 */
namespace Evvovik.Api.Planning.V3.Runtime.Settings {
  public interface ISettingsGateway {
    ISystemSettings GetSystemSettings();
  }
}
