/*
 * Exposes one hidden GET endpoint that returns the file-system path of a patient's data folder.
 * The constructor reads the target version settings once per controller instance. GetPDataPath
 * uses their package and version ids to fetch the server's initial provisioning job, then joins
 * that job's PdataPath with the patient's relative path.
 */
using System;
using System.IO;
using System.Web.Http;
using VelnoLin.Business.Provisioning.Configuration;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.ProvisioningService;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V1.HiddenFeatures
{
    [RoutePrefix("internal")]
    public class InternalFeaturesController : ApiController
    {
        private readonly IProvisioningService _provisioningService;
        private readonly IPatientDataService _patientDataService;
        private readonly TargetVersionSettings _versionDescriptorSettings;

        public InternalFeaturesController(IProvisioningService provisioningService,
                                          IPatientDataService patientDataService)
        {
            _provisioningService = provisioningService;
            _patientDataService = patientDataService;
            var targetVersionSettingsProvider = new TargetVersionSettingsProvider();
            // The provider's description is logged before GetSettings runs, so it is in the log
            // even when reading the settings fails.
            LoggerService.GetInstance().GetLogger(typeof(InternalFeaturesController)).Info(targetVersionSettingsProvider.ToLogMessage());
            _versionDescriptorSettings = targetVersionSettingsProvider.GetSettings();
        }

        [HttpGet, Route("pdatapath")]
        [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi=true)]
        public string GetPDataPath(string patient)
        {
            var guid = Transform.ToGuid(patient, "patient");
            // An unknown patient ends the request with not found before any provisioning lookup is
            // made.
            var patientDto = _patientDataService.GetByGuid(guid.Value);
            if (patientDto == null)
                throw this.NotFoundException("Patient: " + guid.Value);

            var descriptor = new GetServerProvisioningJobRequest(_versionDescriptorSettings.PackageId, _versionDescriptorSettings.VersionId);
            var provisioningJob = _provisioningService.GetServerInitialJob(descriptor).GetResult();
            // A null job leaves no base directory to build on, so the request fails as not
            // supported.
            if (provisioningJob == null)
            {
                throw this.NotSupportedException("There is no PDATA path available. Has the server provision job been executed successfully?");
            }
            var baseDirectory = provisioningJob.PdataPath;
            var patientPath = patientDto.GetPatientPath();
            // Path.Combine inserts a separator when needed, e.g. "base" and "sub" give "base\sub";
            // a rooted patientPath would replace the base directory instead.
            return Path.Combine(baseDirectory, patientPath);
        }
    }

}
