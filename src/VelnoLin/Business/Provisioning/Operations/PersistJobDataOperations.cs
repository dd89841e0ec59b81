/*
 * Saves a finished provisioning job through the provisioning service proxy after validating the
 * request and checking cancellation. The status is written onto the request's own descriptor
 * before saving, so the caller's descriptor shows SuccessfullyDone even when the save fails. A
 * failed save raises a ProvisioningException.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.Validators;

using VelnoLin.Infrastructure.Core.Exceptions;

using VelnoLin.Services.ProvisioningService.Contracts;

using System.Threading;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class PersistJobDataOperations
    {
        public static void SaveProvisioningJob(IPersistJobData request, CancellationToken cancellationToken)
        {
            PersistJobDataValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            // before saving the job set the status to HttpStatus.OK which is the same thing as 'Succeeded'
            request.ProvisioningJobDescriptor.JobStatus = JobStatus.SuccessfullyDone;

            // save the job to the database
            var saveJobResult = ProvisioningServiceProxy.Save(request.DataServicesRootUrl, new SaveProvisioningJobRequest(request.ProvisioningJobDescriptor, request.PackageId, request.VersionId));

            // Only the Succeeded flag is inspected, so no detail of the failure reaches the
            // exception message.
            if (!saveJobResult.Succeeded)
            {
                throw new ProvisioningException("Persisting job data failed.");
            }
        }
    }
}
