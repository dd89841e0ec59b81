/*
 * Groups language, site, dental-chart and HIPAA settings with the logger output directory;
 * ISystemSettingsService returns such a set.
 */
namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface ISystemSettings
  {
    ILanguageInfo LanguageInfo { get; }

    ISiteInfo SiteInfo { get; }
    IDentalInfo DentalInfo { get; }
    IHipaaInfo HipaaInfo { get; }

    string LoggerDefaultOutputDirectory { get; }
  }

  public interface ISystemSettingsService
  {
    ISystemSettings GetSettings();
  }
}
