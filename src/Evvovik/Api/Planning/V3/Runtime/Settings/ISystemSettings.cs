/*
 * Read-only view of system settings, holding language, site, dental and HIPAA info plus the logger
 * output directories as strings.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V3.Runtime.Settings {
  public interface ISystemSettings {
    LanguageInfo LanguageInfo { get; }

    SiteInfo SiteInfo { get; }

    DentalInfo DentalInfo { get; }

    HipaaInfo HipaaInfo { get; }

    IEnumerable<string> LoggerOutputDirectories { get; }
  }
}
