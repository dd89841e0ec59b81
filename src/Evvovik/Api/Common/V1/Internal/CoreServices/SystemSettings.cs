using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using ILanguageInfo = Evvovik.Api.Common.V1.CoreServices.ILanguageInfo;
using ISiteInfo = Evvovik.Api.Common.V1.CoreServices.ISiteInfo;
using IHipaaInfo = Evvovik.Api.Common.V1.CoreServices.IHipaaInfo;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Holds the setting objects it is given, and reads the logger output directory once at
    /// construction.
    /// </summary>
    internal class SystemSettings : ISystemSettings
    {
        private readonly ILanguageInfo _languageInfo;
        private readonly ISiteInfo _siteInfo;
        private readonly IDentalInfo _dentalInfo;
        private readonly string _loggerDefaultOutputDirectory;
        private readonly IHipaaInfo _hipaaInfo;

        public SystemSettings(ILanguageInfo languageInfo, ISiteInfo siteInfo, IDentalInfo dentalInfo, IHipaaInfo hipaaInfo, ILoggerService loggerService)
        {
            _languageInfo = languageInfo;
            _siteInfo = siteInfo;
            _dentalInfo = dentalInfo;
            _loggerDefaultOutputDirectory = loggerService.GetLoggerDefaultOutputDirectory();
            _hipaaInfo = hipaaInfo;
        }

        public ILanguageInfo LanguageInfo
        {
            get { return _languageInfo; }
        }

        public ISiteInfo SiteInfo
        {
            get { return _siteInfo; }
        }

        public IDentalInfo DentalInfo
        {
            get { return _dentalInfo; }
        }

        public IHipaaInfo HipaaInfo
        {
            get { return _hipaaInfo; }
        }

        public string LoggerDefaultOutputDirectory
        {
            get { return _loggerDefaultOutputDirectory; }
        }
    }
}
