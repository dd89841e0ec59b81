/*
 * Switches XG server virtualization as a job step. The generic request is cast to
 * XgVirtualizationRequest and passed to XgVirtualizationOperations.Execute, and this class only
 * translates the outcome into a Response.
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
    /// Job step for turning Sidexis XG Server virtualization on or off
    /// </summary>
    public class XgVirtualizationStep : IActionStep
    {
        /// <inheritdoc/>
        public Response Execute(IActionRequest inputRequest)
        {
            XgVirtualizationRequest xgVirtualizationRequest = null;
            try
            {
                xgVirtualizationRequest = inputRequest.CastTo<XgVirtualizationRequest>();

                XgVirtualizationOperations.Execute(xgVirtualizationRequest, CancellationToken.None);

                return new Response() { Succeeded = true }.AppendInfo(xgVirtualizationRequest);
            }
            catch (Exception ex)
            {
                // The request is attached when the cast succeeded and the operation threw. It is
                // null when the cast itself threw.
                return Response.CreateErrorResponse(ex, xgVirtualizationRequest, $"Error on turning down Sidexis XG.");
            }
        }
    }
}
