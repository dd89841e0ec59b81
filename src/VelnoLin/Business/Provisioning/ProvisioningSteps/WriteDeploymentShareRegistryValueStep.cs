/*
 * Writes deployment share values to the registry as one engine step. The cast request goes to
 * WriteValues. Success gives a Response carrying the request info, and any exception is caught and
 * reported as a failed Response.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class WriteDeploymentShareRegistryValueStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // This starts as null so the catch block can use it even when the cast fails.
            Requests.WriteDeploymentShareRegistryValueRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.WriteDeploymentShareRegistryValueRequest>();

                // CancellationToken.None is passed, so the write cannot be cancelled from here.
                WriteDeploymentShareRegistryValueOperations.WriteValues(request, System.Threading.CancellationToken.None);

                response = new Response { Succeeded = true };
                // AppendInfo returns the Response this method hands back, so its result must
                // replace the local value.
                response = response.AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on writing deployment share registry value.");
            }
            return response;
        }
    }
}
