/*
 * Runs the un-provisioning step that deletes server job data. It casts the action request to
 * DeleteServerJobRequest, calls DeleteServerJobDataOperations.Delete without a usable cancellation
 * token, and reports the outcome as a Response.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Services.Core;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Represents the step of UnProvisioning for deleting data from the server job
    /// </summary>
    public class DeleteServerJobDataStep : IActionStep
    {
        /// <summary>
        /// Deletes data from the server job
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public Response Execute(JobEngine.ActionSteps.IActionRequest inputRequest)
        {
            Response response = default;
            // Kept outside the try so the error response can still reference it; null there means
            // the cast itself failed.
            DeleteServerJobRequest request = null;

            try
            {
                request = inputRequest.CastTo<DeleteServerJobRequest>();

                DeleteServerJobDataOperations.Delete(request, CancellationToken.None);

                response = new Response() { Succeeded = true }
                    .AppendInfo(request);
            }
            catch (Exception ex)
            {
                // Any exception from the cast or the delete ends here, so Execute reports failure
                // through the Response instead of throwing.
                response = Response.CreateErrorResponse(ex, request, "Error on deleting server job data.");
            }

            return response;
        }
    }
}
