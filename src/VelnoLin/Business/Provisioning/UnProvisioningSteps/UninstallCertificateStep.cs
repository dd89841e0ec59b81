/*
 * Removes an installed certificate as an unprovisioning step, taking the same request type that
 * certificate installation uses. Execute casts the incoming request, builds a success response
 * carrying it, then calls the uninstall operation. Any exception, from the cast or from the
 * operation, replaces that response with an error response, so success is returned only when the
 * uninstall call finishes without throwing.
 */
using System;
using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class UninstallCertificateStep : IActionStep
    {
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            InstallCertificateRequest request = default;

            Response response;

            try
            {
                request = inputRequest.CastTo<InstallCertificateRequest>();

                response =
                    new Response { Succeeded = true }
                        .AppendInfo(request);

                InstallCertificateOperations.UninstallCertificate(request, CancellationToken.None);
            }
            catch (System.Exception exception)
            {
                response = VelnoLin.Services.Core.Response.CreateErrorResponse(exception, request, "Error on uninstalling certificate");
            }

            return response;
        }
    }
}
