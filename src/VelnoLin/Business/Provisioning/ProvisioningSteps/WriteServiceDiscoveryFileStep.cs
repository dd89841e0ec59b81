/*
 * Provisioning step that writes a service discovery file described by the incoming request. It
 * reports success with the request details attached, or failure as an error response built from
 * the caught exception.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class WriteServiceDiscoveryFileStep : IActionStep
    {
        public WriteServiceDiscoveryFileStep()
        {
        }

        public Response Execute(IActionRequest inputRequest)
        {
            var response = default(Response);
            // Kept outside the try and null until the cast succeeds, so a failed cast still yields
            // an error response, just without request details.
            WriteServiceDiscoveryFileRequest request = null;

            try
            {
                request = inputRequest.CastTo<WriteServiceDiscoveryFileRequest>();
                WriteServiceDiscoveryFileOperations.WriteDiscoveryFile(request, default);

                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception exception)
            {
                return Response.CreateErrorResponse(exception, request, "Error on writing discovery file.");
            }

            return response;
        }
    }
}
