/*
 * Lists three settings scopes; Global comes first, so it is the enum's default value.
 */
namespace Evvovik.Api.Planning.V3.Configuration {
  public enum SettingsScope {
    Global,
    Station,
    User
  }
}
