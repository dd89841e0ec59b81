/*
 * Runs a COM unregistration batch as a job-engine step. The request is cast to its unregistration
 * type and handed to the batch operation. Exceptions from either step are caught and turned into a
 * failed Response.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class ComUnregistrationStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // This is null when the cast throws, and it is passed on that way to
            // CreateErrorResponse.
            ComUnregistrationRequest request = null;

            try
            {
                request = inputRequest.CastTo<ComUnregistrationRequest>();

                // With CancellationToken.None the batch runs to its end or fails, and cannot be
                // cancelled here.
                SidexisXgComUnregistrationOperations.ExecuteUnregistrationBatch(request, System.Threading.CancellationToken.None);

                response = new Response { Succeeded = true };
                // The enriched Response returned by AppendInfo replaces the plain success
                // response.
                response = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on unregistering Sidexis XG COM server.");
            }
            return response;
        }
    }
}
