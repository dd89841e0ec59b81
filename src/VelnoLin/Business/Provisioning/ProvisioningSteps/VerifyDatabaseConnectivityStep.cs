/*
 * Checks database connectivity as one job-engine step. The operation is expected to throw when the
 * check fails. The catch block turns that throw into a failed Response, so a normal return from
 * the operation counts as success.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class VerifyDatabaseConnectivityStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // If the cast throws, this is still null when it reaches CreateErrorResponse.
            VerifyDatabaseConnectivityRequest request = null;

            try
            {
                request = inputRequest.CastTo<VerifyDatabaseConnectivityRequest>();
                // The check gets CancellationToken.None, so it cannot be cancelled through this
                // step.
                VerifyDatabaseConnectivityOperations.VerifyDatabaseConnectivity(request,System.Threading.CancellationToken.None);

                response = new Response {Succeeded = true};
                // The info-bearing Response returned by AppendInfo is the one sent back to the
                // engine.
                response = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on verifying database connectivity.");
            }

            return response;
        }
    }
}
