/*
 * Recreates URL reservations as a job step. The generic request is cast to the
 * UrlReservationRequest from the Requests namespace and passed to
 * UrlReservationOperations.RecreateUrlReservations, and any exception becomes an error response.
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
    /// Job step for URL reservations.
    /// </summary>
    public class UrlReservationStep : IActionStep
    {
        /// <inheritdoc/>
        public Response Execute(IActionRequest inputRequest)
        {
            // Kept null until the cast succeeds, so an error from the cast yields an error
            // response with no request attached.
            Requests.UrlReservationRequest urlReservationRequest = null;
            try
            {
                urlReservationRequest = inputRequest.CastTo<Requests.UrlReservationRequest>();

                UrlReservationOperations.RecreateUrlReservations(urlReservationRequest, CancellationToken.None);

                // On success the request is appended to the response, so the job result records
                // the input that was processed.
                return new Response() { Succeeded = true }.AppendInfo(urlReservationRequest);
            }
            catch (Exception ex)
            {
                return Response.CreateErrorResponse(ex, urlReservationRequest, $"Error on URL reservation.");
            }
        }
    }
}
