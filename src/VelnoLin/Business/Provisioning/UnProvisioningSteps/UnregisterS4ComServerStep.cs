/*
 * Runs the un-provisioning step that unregisters the COM server assemblies. The action request is
 * cast to ComRegistrationRequest and given to
 * ComUnregistrationOperations.ExecuteUnregistrationBatch, and the outcome is returned as a
 * Response carrying the request.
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
    /// Represents the step of UnProvisioning for unregistering the Sidexis 4 COM server assemblies.
    /// </summary>
    public class UnregisterS4ComServerStep : IActionStep
    {
        /// <summary>
        /// Unregisters the Sidexis 4 COM server assemblies. 
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public Response Execute(JobEngine.ActionSteps.IActionRequest inputRequest)
        {
            Response response = default;
            ComRegistrationRequest request = null;

            try
            {
                // If this cast throws, request remains null and the catch builds the error
                // response without it.
                request = inputRequest.CastTo<ComRegistrationRequest>();

                ComUnregistrationOperations.ExecuteUnregistrationBatch(request, CancellationToken.None);

                // Reached only when the unregistration batch returns without throwing; the request
                // is appended as info.
                response = new Response() { Succeeded = true }
                    .AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on unregistering Sidexis 4 COM server.");
            }

            return response;
        }        
    }
}
