/*
 * Holds language, site, dental and HIPAA information plus logger output directories. All values
 * are fixed at construction, since every setter is private.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Internal.Settings
{
    /// <summary>
    /// Provides a concrete implementation of the system settings.
    /// </summary>
    internal sealed class SystemSettings : ISystemSettings
    {
        public SystemSettings(LanguageInfo languageInfo, SiteInfo siteInfo, DentalInfo dentalInfo, HipaaInfo hipaaInfo, ILoggerService loggerService)
        {
            LanguageInfo = languageInfo;
            SiteInfo = siteInfo;
            DentalInfo = dentalInfo;
            HipaaInfo = hipaaInfo;

            // The logger service is asked once, so later changes to its default directory are not
            // reflected here.
            var defaultLoggerOutputDirectory = loggerService.GetLoggerDefaultOutputDirectory();
            // A null default directory gives an empty sequence rather than a sequence holding
            // null. Otherwise the sequence contains exactly that one directory.
            LoggerOutputDirectories = defaultLoggerOutputDirectory == null ? Enumerable.Empty<string>() : new[] { defaultLoggerOutputDirectory };
        }

        public LanguageInfo LanguageInfo { get; private set; }

        public SiteInfo SiteInfo { get; private set; }

        public DentalInfo DentalInfo { get; private set; }

        public HipaaInfo HipaaInfo { get; private set; }

        public IEnumerable<string> LoggerOutputDirectories { get; private set; }
    }
}
