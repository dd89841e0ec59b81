/*
 * Controller hidden from the API explorer that returns a patient's PDATA folder path. The
 * constructor logs the target version settings and caches them once per instance. Each request
 * looks up the patient, then asks the provisioning service for the server's initial job for the
 * cached package and version ids. The result is the job's PDATA path combined with the patient's
 * folder name.
 */
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Authentication;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Evvovik.Api.AppServices.V5.Types.Environment;
using Evvovik.Api.AppServicesTools;
using Evvovik.Api.AppServicesTools.Framework;
using System;
using System.IO;
using System.Web.Http;
using System.Web.Http.Description;

namespace Evvovik.Api.AppServices.V5.HiddenFeatures
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [RoutePrefix("v5")]
    [SidexisLinkAuthenticator]
    [RequireHttps]
    public class V5InternalFeaturesController : ApiController
    {
        private readonly IProvisioningService _provisioningService;
        private readonly IPatientDataService _patientDataService;
		private readonly TargetVersionSettings _versionDescriptorSettings;

		public V5InternalFeaturesController(IProvisioningService provisioningService, IPatientDataService patientDataService)
        {
            _provisioningService = provisioningService;
            _patientDataService = patientDataService;
			var targetVersionSettingsProvider = new TargetVersionSettingsProvider();
			LoggerService.GetInstance().GetLogger(typeof(V5InternalFeaturesController)).Info(targetVersionSettingsProvider.ToLogMessage());
			// Settings are read eagerly, so if GetSettings throws, the controller cannot be
			// constructed and every request to it fails.
			_versionDescriptorSettings = targetVersionSettingsProvider.GetSettings();
		}

		/// <summary>
		/// Gets the full path to the PDATA folder for the specified patient.
		/// </summary>
		/// <param name="patient">Patient UUID</param>
		/// <returns>Path of the patient's PDATA folder</returns>
		/// <exception cref="NotSupportedException">No PDATA path available</exception>
		[HttpGet]
        [Route("patient/{patient}/pdatapath")]
        [ApiExplorerSettings(IgnoreApi = true)]
        public string GetPDataPath(Guid patient)
        {
            // An unknown GUID ends the request with a not-found error naming that GUID, before the
            // provisioning service is called.
            var patientDto = _patientDataService.GetByGuid(patient) ?? throw this.NotFoundException("Patient: " + patient);

            var serverProvisioningJobRequest = new GetServerProvisioningJobRequest(_versionDescriptorSettings.PackageId, _versionDescriptorSettings.VersionId);
            var serverProvisioningJobDescriptor = _provisioningService.GetServerInitialJob(serverProvisioningJobRequest).GetResult();
            // A null descriptor means no initial server job is available for this package and
            // version pair.
            if (serverProvisioningJobDescriptor == null)
                throw this.NotSupportedException("There is no PDATA path available. Has the server provision job been executed successfully?");

            var patientStorageShareTargetFolder = serverProvisioningJobDescriptor.PdataPath;
            var patientFolderName = patientDto.GetPatientPath();

            // Path.Combine appends the folder name with a separator, so "share" and "P1" give
            // "share\P1". If the folder name is rooted, only the folder name is returned.
            return Path.Combine(patientStorageShareTargetFolder, patientFolderName);
        }
    }
}
