/*
 * Performs the XG client configuration migration as a single action step, converting the outcome
 * into a success or error Response for the job engine.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Threading;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;

    public class XgClientConfigurationMigrationStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response = new Response();
            XgClientConfigurationMigrationRequest request = null;

            try
            {
                request = inputRequest.CastTo<XgClientConfigurationMigrationRequest>();

                // No warnings are collected here, unlike the server migration step, so a
                // successful response carries only the request's information.
                XgClientConfigurationMigrationOperations.DoMigration(request, CancellationToken.None);
                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception e)
            {
                // request is still null here if the cast failed.
                response = Response.CreateErrorResponse(e, request, "Error on XG client configuration migration.");
            }

            return response;
        }
    }
}
