/*
 * Runs an MSI as a job step. The generic request is cast to RunMsiRequest and passed to
 * RunMsiOperations.RunMsi. Any exception from the cast or the run becomes an error response
 * instead of reaching the job engine.
 */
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
    /// Job step for running MSI steps
    /// </summary>
    public class RunMsiStep : IActionStep
    {
        /// <inheritdoc/>
        public Response Execute(IActionRequest inputRequest)
        {
            RunMsiRequest runMsiRequest = null;
            try
            {
                runMsiRequest = inputRequest.CastTo<RunMsiRequest>();

                // With CancellationToken.None, the run cannot be cancelled through this step once
                // it has started.
                RunMsiOperations.RunMsi(runMsiRequest, CancellationToken.None);

                return new Response() { Succeeded = true }.AppendInfo(runMsiRequest);
            }
            catch (Exception ex)
            {
                return Response.CreateErrorResponse(ex, runMsiRequest, $"Error on running msi file.");
            }
        }
    }
}
