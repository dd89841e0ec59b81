/*
 * Runs a COM registration batch as one job-engine step. The generic request is cast to its
 * registration type and passed to the batch operation. Any exception becomes a failed Response, so
 * the engine gets a result rather than an exception.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class ComRegistrationStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // This stays null until the cast succeeds, so a failed cast builds the error response
            // with a null request.
            Requests.ComRegistrationRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.ComRegistrationRequest>();

                // Passing CancellationToken.None means this step cannot cancel the batch.
                ComRegistrationOperations.ExecuteRegistrationBatch(request, System.Threading.CancellationToken.None);

                response = new Response { Succeeded = true };
                // AppendInfo's return value is what Execute returns, so it is assigned back.
                response = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on registering Sidexis 4 COM server.");
            }
            return response;
        }
    }
}
