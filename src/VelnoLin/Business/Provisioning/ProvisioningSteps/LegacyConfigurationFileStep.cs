/*
 * Runs the legacy configuration file operation as a single action step and reports success with
 * the request's details; any exception becomes an error response instead.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Threading;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Services.Core;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    public class LegacyConfigurationFileStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // Left null until the cast succeeds, so a failed cast reaches the error response with
            // a null request.
            LegacyConfigurationFileRequest activatedRequest = null;

            try
            {
                activatedRequest = inputRequest.CastTo<LegacyConfigurationFileRequest>();
                LegacyConfigurationFileOperations.ExecuteInternal(activatedRequest, CancellationToken.None);
                // Success is assumed whenever the operation returns without throwing; no warnings
                // or errors are collected.
                response = new Response { Succeeded = true }.AppendInfo(activatedRequest);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, activatedRequest, $"An exception was caught during legacy configuration file step.");
            }

            return response;
        }
    }
}
