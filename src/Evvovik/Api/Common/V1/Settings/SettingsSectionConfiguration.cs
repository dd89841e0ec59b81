namespace Evvovik.Api.Common.V1.Settings
{
  /// <summary>
  /// Describes a settings section. The key is not validated, unlike the display name and icon key.
  /// </summary>
  public sealed class SettingsSectionConfiguration
  {
    public SettingsSectionConfiguration(string key, string displayName, string iconResourceKey, int orderHint)
    {
      Assertion.NotNullOrWhiteSpace(displayName, nameof(displayName));
      Assertion.NotNullOrWhiteSpace(iconResourceKey, nameof(iconResourceKey));
      // orderHint must be zero or more. A negative value throws.
      Assertion.IsTrue(orderHint >= 0, $"{nameof(orderHint)} >= 0");

      this.DisplayName = displayName;
      this.IconResourceKey = iconResourceKey;
      this.OrderHint = orderHint;
      // The key is stored as given and may be null or empty.
      this.Key = key;
    }

    /// <summary>
    /// <para>Gets the string used to display the settings section.</para>
    /// </summary>
    public string DisplayName { get; private set; }

    /// <summary>
    /// <para>Gets the URI to the icon used to display settings section.</para>
    /// </summary>
    public string IconResourceKey { get; private set; }

    /// <summary>
    /// <para>Order in relation to other settings sections.</para>
    /// </summary>
    public int OrderHint { get; private set; }

    /// <summary>
    /// <para>Unique key used internally to identify the settings section.</para>
    /// </summary>
    public string Key { get; private set; }
  }
}
