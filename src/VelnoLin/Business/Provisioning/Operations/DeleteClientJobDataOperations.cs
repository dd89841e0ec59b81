using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using System.Threading;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Delete client job data operations.
    /// </summary>
    public abstract class DeleteClientJobDataOperations
    {
        #region **********  Operations  **********

        /// <summary>
        /// Delete client job data by passed provisioning job identifier.
        /// </summary>
        public static void Delete(IDeleteClientJob request, CancellationToken cancellationToken)
        {
            // check request parameters
            DeleteClientJobRequestValidation.Assert(request);
            // Cancellation is checked once, before the remote call; once the request is sent it is
            // not interrupted by the token.
            cancellationToken.ThrowIfCancellationRequested();

            // create delete-request message
            DeleteProvisioningJobRequest deleteProvisioningJobRequest = new DeleteProvisioningJobRequest(request.PackageId, request.VersionId, request.ProvisioningJobId);

            // send data to the client services
            if (!ProvisioningServiceProxy.Delete(request.DataServicesRootUrl, deleteProvisioningJobRequest).Succeeded)
                throw new ProvisioningException("Deleting client job data failed.");
        }

        #endregion
    }
}
