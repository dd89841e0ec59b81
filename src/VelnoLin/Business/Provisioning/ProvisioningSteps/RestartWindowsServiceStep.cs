/*
 * Restarts a Windows service as a job-engine action step by casting the request and calling the
 * runtime restart operation with no cancellation. Success or the caught exception is reported as a
 * Response.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System.Threading;
using VelnoLin.Business.Provisioning.Operations;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Restarts a windows service
    /// </summary>
    public class RestartWindowsServiceStep : IActionStep
    {
        /// <summary>
        /// Restarts a windows service
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            RestartWindowsServiceRequest request = null;
            Response response = null;

            try
            {
                request = inputRequest.CastTo<RestartWindowsServiceRequest>();

                WindowsServiceRuntimeOperations.RestartWindowsService(request, CancellationToken.None);

                // This is reached only when the restart call returned without throwing, so
                // Succeeded = true reflects that the operation completed.
                response = new Response() { Succeeded = true }.AppendInfo(request);
            }
            catch(Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error restarting windows service.");
            }

            // Execute returns a Response on both paths instead of letting the exception reach the
            // job engine.
            return response;
        }
    }
}
