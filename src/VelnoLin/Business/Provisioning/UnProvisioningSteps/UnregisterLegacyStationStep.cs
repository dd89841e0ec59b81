// ReSharper disable once CheckNamespace

using System;
using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class UnregisterLegacyStationStep : IActionStep
    {
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            Response response;

            // Kept outside the try so the catch can report which request failed; it stays null if
            // the cast throws.
            UnregisterLegacyStationRequest request = default;

            try
            {
                request = inputRequest.CastTo<UnregisterLegacyStationRequest>();

                // The success response is built before the unregistration runs, and it is returned
                // only if that call completes, because any exception replaces it in the catch.
                response =
                    new Response { Succeeded = true }
                        .AppendInfo(request);

                // No cancellation token is offered, so nothing in this step can stop the
                // unregistration once it starts.
                UnregisterLegacyStationOperations.UnregisterLegacyStation(request, CancellationToken.None);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, request, "Error on unregistering station in legacy database.");
            }

            return response;
        }
    }
}
