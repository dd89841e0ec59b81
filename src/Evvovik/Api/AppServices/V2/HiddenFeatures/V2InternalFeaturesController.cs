/*
 * Exposes one hidden v2 endpoint that resolves a patient's data folder. The controller reads the
 * target package and version from settings when it is built. On each request it looks up the
 * patient and fetches the server's initial provisioning job for that package and version. It then
 * joins the job's PDATA root with the patient's relative path.
 */
using System;
using System.IO;
using System.Web.Http;
using System.Web.Http.Description;

using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging;

using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V2.HiddenFeatures
{
    /// <summary>
    /// Keeps the controller out of API explorer listings; every route below is prefixed with "v2".
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [RoutePrefix("v2")]
    public class V2InternalFeaturesController : ApiController
    {
        private readonly IProvisioningService _provisioningService;
        private readonly IPatientDataService _patientDataService;
        private readonly TargetVersionSettings _versionDescriptorSettings;

        public V2InternalFeaturesController(IProvisioningService provisioningService, IPatientDataService patientDataService)
        {
            _provisioningService = provisioningService;
            _patientDataService = patientDataService;
            // A new settings provider is made for each controller instance, and its description is
            // logged before its settings are read.
            var targetVersionSettingsProvider = new TargetVersionSettingsProvider();
            LoggerService.GetInstance().GetLogger(typeof(V2InternalFeaturesController)).Info(targetVersionSettingsProvider.ToLogMessage());
            _versionDescriptorSettings = targetVersionSettingsProvider.GetSettings();
        }

        [HttpGet]
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("patient/{patient}/pdatapath")]
        public String GetPDataPath(Guid patient)
        {
            // An unknown patient GUID ends the request with the not-found exception, before any
            // provisioning call is made.
            var patientDto = _patientDataService.GetByGuid(patient);
            if (patientDto == null)
            {
                throw this.NotFoundException("Patient: " + patient);
            }

            // The package and version IDs come from the settings read in the constructor;
            // GetResult blocks this request thread until the provisioning service answers.
            var jobParams = new GetServerProvisioningJobRequest(_versionDescriptorSettings.PackageId, _versionDescriptorSettings.VersionId);
            var provisioningJobDescriptor = _provisioningService.GetServerInitialJob(jobParams).GetResult();
            // A null descriptor means no initial provisioning job exists for this package and
            // version, so no root path can be built.
            if (provisioningJobDescriptor == null)
            {
                throw this.NotSupportedException("There is no PDATA path available. Has the server provision job been executed successfully?");
            }

            var pDataPath = provisioningJobDescriptor.PdataPath;
            var patientPath = patientDto.GetPatientPath();

            // Path.Combine returns the patient path alone if that path is rooted; otherwise the
            // result is root plus patient folder.
            return Path.Combine(pDataPath, patientPath);
        }
    }
}
