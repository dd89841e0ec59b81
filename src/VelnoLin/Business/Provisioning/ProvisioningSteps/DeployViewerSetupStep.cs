/*
 * Deploys the viewer setup for a provisioning job and wraps the result, together with any warnings
 * the deployment produced, in a Response; exceptions become an error Response instead.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;

    [ExcludeFromCodeCoverage]
    public class DeployViewerSetupStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response = new Response();
            IReadOnlyCollection<string> listWarnings = null;
            DeployViewerSetupRequest request = null;

            try
            {
                request = inputRequest.CastTo<DeployViewerSetupRequest>();

                // An out argument must be assigned before the operation returns normally, so on
                // success listWarnings holds whatever the deployment reported; on failure those
                // warnings are not added to the error response.
                DeployViewerSetupOperations.DeployViewerSetup(request, out listWarnings, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request).AppendWarning(listWarnings);
            }
            catch(Exception e)
            {
                response = Response.CreateErrorResponse(e, request, "Error on deploying viewer setup.");
            }

            return response;
        }
    }
}
