/*
 * Web API controller under v5/environment that serves the server version, site details and logo,
 * HIPAA display flags and the registered clients. Version settings and the database descriptor are
 * each loaded once per controller instance on first use. Small getters wrap these loads, log any
 * failure and rethrow it. The registered-clients request combines both: it passes the target
 * version id and the descriptor to the provisioning job repository, then maps the returned items
 * to transfer objects.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Authentication;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Api.AppServices.V5.Types.ServerInfo;
using System;
using System.IO;
using System.Linq;
using System.Web.Http;
using Evvovik.Api.AppServices.V5.Types.Environment;
using Evvovik.Api.AppServices.V5.Device;
using System.Windows.Media.Imaging;
using Evvovik.Api.AppServicesTools.Framework;
using JetBrains.Annotations;


namespace Evvovik.Api.AppServices.V5.Environment
{
    [RoutePrefix("v5/environment")]
    [SidexisLinkAuthenticator]
    [RequireHttps]
    public class V5EnvironmentController : ApiController
    {
        private readonly ILogger _logger;
        private readonly ISiteManager _siteManager;
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        private readonly ProvisioningJobRepository _provisioningJobRepository;

        /// <summary>
        /// These were built with isThreadSafe true, so each factory runs at most once per instance.
        /// If the factory throws, Lazy caches that exception and rethrows it on every later access.
        /// </summary>
        private readonly Lazy<TargetVersionSettings> _targetVersionSettingsLazy;
        private readonly Lazy<DatabaseDescriptor> _databaseDescriptorLazy;


        public V5EnvironmentController(ILoggerService loggerService, ISiteManager siteManager, IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _logger = loggerService.GetLogger(typeof(V5EnvironmentController));

            _targetVersionSettingsLazy = new Lazy<TargetVersionSettings>(() => new TargetVersionSettingsProvider().GetSettings(), true);
            // The descriptor is read from hibernate.cfg in the application base directory.
            _databaseDescriptorLazy = new Lazy<DatabaseDescriptor>(() => HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName()), true);

            _categorizedConfiguration = categorizedConfiguration;
            _provisioningJobRepository = new ProvisioningJobRepository();
            _siteManager = siteManager;
        }

        private DatabaseDescriptor GetDatabaseDescriptor()
        {
            try
            {
                return _databaseDescriptorLazy.Value;
            }
            catch (Exception exception)
            {
                _logger.Error("Error getting DatabaseDescriptor.", exception);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// This REST service operation returns the server version information.
        /// </summary>
        /// <remarks>
        /// The client and server have to match in the major and minor versions of their assembly versions in order to work correctly together.
        /// </remarks>
        [HttpGet]
        [Route("serverversion")]
        [ActionName("GetServerVersion")]
        public VersionInfo GetServerVersion()
        {
            var asseblyVersion = Version.Parse(GetTargetVersionSettings().Version);

            return new VersionInfo
            {
                Major = asseblyVersion.Major,
                Minor = asseblyVersion.Minor,
                Build = asseblyVersion.Build
            };
        }

        private TargetVersionSettings GetTargetVersionSettings()
        {
            try
            {
                return _targetVersionSettingsLazy.Value;
            }
            catch (Exception exception)
            {
                _logger.Error("Error getting TargetVersionSettings.", exception);
                throw;
            }
        }

        /// <summary>
        /// This REST service operation returns the site logo.
        /// </summary>
        [HttpGet]
        [Route("site/logo")]
        [ActionName("GetSiteLogo")]
        public IHttpActionResult GetSiteLogo()
        {
            // Only a BitmapImage that has a StreamSource is served. A null logo, another image
            // type or a logo without a stream returns 404.
            var bitmapImage = _siteManager.LoadConfiguration().Logo as BitmapImage;
            if (bitmapImage?.StreamSource == null)
                return NotFound();

            var logoImage = bitmapImage.ImageToByte();

            // The content type comes from inspecting the image bytes, not from the logo file name.
            return ResponseMessage(
                this.CreateResponse(new MemoryStream(logoImage), logoImage.GetImageMimeType()));
        }

        /// <summary>
        /// Get address site information.
        /// </summary>
        [HttpGet]
        [Route("site")]
        [ActionName("GetSiteInformation")]
        public SiteInformation GetSiteInformation()
        {
            var siteModel = _siteManager.LoadConfiguration();

            return ConvertToSiteInformation(siteModel);
        }

        private SiteInformation ConvertToSiteInformation(ISiteModel result)
        {
            return new SiteInformation
            {
                AdditionalInfo = result.AdditionalInfo,
                City = result.City,
                Country = result.Country,
                Zip = result.Zip,
                Fax = result.Fax,
                LogoFilename = result.LogoFilename,
                Name = result.Name,
                Phone = result.Phone,
                Street = result.Street,
                WebAddress = result.WebAddress,
                EMail = result.EMail,
                IsAda = result.IsAda,
                IsFdi = result.IsFdi,
                Format = result.Format,
                FormattedSiteInfo = result.FormattedSiteInfo
            };
        }

        /// <summary>
        /// Get the site HIPAA configuration
        /// </summary>
        [HttpGet]
        [Route("hipaa")]
        [ActionName("GetHipaaConfiguration")]
        public HipaaInformation GetHipaaConfiguration()
        {
            var result = _categorizedConfiguration.LoadGlobalConfigurationFor<HipaaConfiguration>();

            return ConvertToHipaaInformation(result);
        }

        private HipaaInformation ConvertToHipaaInformation(HipaaConfiguration hipaaConfiguration)
        {
            // When UseOnPatientDisplay is false, the individual Show flags are ignored and the
            // all-true result below is returned.
            if (hipaaConfiguration.UseOnPatientDisplay)
            {
                return new HipaaInformation
                {
                    ShowBirthDate = hipaaConfiguration.ShowBirthDate,
                    ShowCardId = hipaaConfiguration.ShowCardId,
                    ShowFirstName = hipaaConfiguration.ShowFirstName,
                    ShowLastName = hipaaConfiguration.ShowLastName,
                    ShowPatientImage = hipaaConfiguration.ShowPatientImage
                };
            }

            return new HipaaInformation
            {
                ShowBirthDate = true,
                ShowCardId = true,
                ShowFirstName = true,
                ShowLastName = true,
                ShowPatientImage = true
            };
        }

        /// <summary>
        /// Get information about all registered clients.
        /// </summary>
        [HttpGet]
        [Route("registeredclients")]
        [ActionName("GetRegisteredClients")]
        public IHttpActionResult GetRegisteredClients()
        {
            const string loadErrorMessage = "Cannot load client items due to an internal server error.";
            // The version id selects which client items the repository loads.
            var targetVersionId = GetTargetVersionSettings().VersionId;

            var clientProvisioningJobItems = _provisioningJobRepository.LoadClientItems(GetDatabaseDescriptor(), targetVersionId, out var errorMessage);

            // The repository reports failure through the out message rather than by throwing. The
            // details are written to the log, while the thrown exception carries only the generic
            // text.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                _logger.Error($"{loadErrorMessage}. Details: '{errorMessage}'");
                throw new Exception(loadErrorMessage);
            }

            // ToArray forces the lazy mapping here, so any mapping error happens inside this
            // action.
            return Ok(clientProvisioningJobItems.ToAppServiceDto().ToArray());
        }

        [NotNull]
        private static string GetHibernateConfigFullFileName()
        {
            // The result depends on the AppDomain base directory, not on the process working
            // directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"hibernate.cfg");
        }
    }
}
