/*
 * Reinstalls a Windows service as a job step. The generic request is cast to WindowsServiceRequest
 * and passed to WindowsServiceOperations.ReInstallWindowsService. Failures from either the cast or
 * the reinstall are turned into an error response.
 */
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Job step for Windows service installation
    /// </summary>
    public class WindowsServiceStep : IActionStep
    {
        /// <inheritdoc/>
        public Response Execute(IActionRequest inputRequest)
        {
            Requests.WindowsServiceRequest windowsServiceRequest = null;
            try
            {
                windowsServiceRequest = inputRequest.CastTo<Requests.WindowsServiceRequest>();

                WindowsServiceOperations.ReInstallWindowsService(windowsServiceRequest, CancellationToken.None);

                // The success response carries a bool result of true rather than the request,
                // unlike the error path, and ToResponse converts it to a plain Response.
                return new Response<bool>() { Succeeded = true, Result = true }.ToResponse();
            }
            catch (Exception ex)
            {
                return Response.CreateErrorResponse(ex, windowsServiceRequest, $"Error on installing Windows service.");
            }
        }
    }
}
