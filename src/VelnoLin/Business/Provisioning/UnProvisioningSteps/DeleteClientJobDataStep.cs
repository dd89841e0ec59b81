/*
 * Runs the un-provisioning step that deletes client job data. The action request is cast to
 * DeleteClientJobRequest and handed to DeleteClientJobDataOperations.Delete, and the outcome is
 * wrapped in a Response for the job engine.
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
    /// Represents the step of UnProvisioning for deleting data from the client job
    /// </summary>
    public class DeleteClientJobDataStep : IActionStep
    {
        /// <summary>
        /// Deletes data from the client job
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public Response Execute(JobEngine.ActionSteps.IActionRequest inputRequest)
        {
            // Declared before the try so the catch can pass it to the error response; it stays
            // null when the cast throws.
            DeleteClientJobRequest request = null;
            Response response = default;

            try
            {
                request = inputRequest.CastTo<DeleteClientJobRequest>();

                // CancellationToken.None means this delete cannot be cancelled from the step.
                DeleteClientJobDataOperations.Delete(request, CancellationToken.None);

                response = new Response() { Succeeded = true }
                    .AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on deleting client job data.");
            }

            return response;
        }
    }
}
