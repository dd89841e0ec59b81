using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using System.Threading;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Delete server job data operations.
    /// </summary>
    public abstract class DeleteServerJobDataOperations
    {
        #region **********  Operations  **********

        /// <summary>
        /// Delete server job data by passed provisioning job identifier.
        /// </summary>
        public static void Delete(IDeleteServerJob request, CancellationToken cancellationToken)
        {
            // check request parameters
            DeleteServerJobDataValidation.Assert(request);
            // Cancellation is checked once, before the database delete starts; after that the
            // token has no effect on the operation.
            cancellationToken.ThrowIfCancellationRequested();

            // create delete-request message
            DeleteProvisioningJobRequest deleteProvisioningJobRequest = new DeleteProvisioningJobRequest(request.PackageId, request.VersionId, request.ProvisioningJobId);

            // send data to the server services
            if (!ProvisioningAdministrator.Delete(request.DatabaseDescriptor, deleteProvisioningJobRequest).Succeeded)
                throw new ProvisioningException("Deleting server job data failed.");
        }

        #endregion
    }
}
