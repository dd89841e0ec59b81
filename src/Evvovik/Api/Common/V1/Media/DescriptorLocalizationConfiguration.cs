using System.Globalization;

namespace Evvovik.Api.Common.V1.Media
{
  public sealed class DescriptorLocalizationConfiguration
  {
    /// <summary>
    /// The culture and both names are required. Whitespace-only names are rejected.
    /// </summary>
    public DescriptorLocalizationConfiguration(CultureInfo culture, string shortName, string verboseName)
    {
      Assertion.NotNull(culture, nameof(culture));
      Assertion.NotNullOrWhiteSpace(shortName, nameof(shortName));
      Assertion.NotNullOrWhiteSpace(verboseName, nameof(verboseName));

      this.Culture = culture;
      this.ShortName = shortName;
      this.VerboseName = verboseName;
    }

    /// <summary>
    /// <para>Culture for which the localization shall apply.</para>
    /// </summary>
    public CultureInfo Culture { get; private set; }

    /// <summary>
    /// <para>Short (normally just acronym) name of the descriptor.</para>
    /// </summary>
    public string ShortName { get; private set; }

    /// <summary>
    /// <para>Verbose name of the descriptor.</para>
    /// </summary>
    public string VerboseName { get; private set; }
  }
}
