/*
 * Runs certificate installation as a job engine step, casting the generic request to its concrete
 * type and returning a Response with the request details or, on any exception, an error.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Threading;

    using JobEngine;
    using JobEngine.ActionSteps;

    using Operations;

    using Requests;

    using VelnoLin.Services.Core;

    public class InstallCertificateStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            Requests.InstallCertificateRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.InstallCertificateRequest>();
                // Built before installation runs; a throw from the operation sends control to the
                // catch, which replaces it with an error response.
                response = new Response { Succeeded = true }.AppendInfo(request);
                var cancellationToken = CancellationToken.None;
                InstallCertificateOperations.InstallCertificate(request, cancellationToken);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on installing certificate");
            }

            return response;
        }
    }
}
