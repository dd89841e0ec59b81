/*
 * Gives settings code the settings gateway and a way to report two flags, modified and valid.
 */
namespace Evvovik.Api.Planning.V3.Runtime.Settings {
  public interface ISettingsHostStub {
    ISettingsGateway SettingsGateway { get; }

    void UpdateState(bool isModified, bool isValid);

  }
}
