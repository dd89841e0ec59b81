/*
 * Deletes URL reservations as a job-engine action step. The generic request is cast to a URL
 * reservation request and passed to the reservation operation, and the outcome is reported as a
 * Response. Exceptions from either call come back as an error response rather than being thrown.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System.Threading;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Deletes a url reservation 
    /// </summary>
    public class DeleteUrlReservationStep : IActionStep
    {
        /// <summary>
        /// Deletes a url reservation 
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            Requests.UrlReservationRequest request = null;
            Response response = null;

            try
            {
                request = inputRequest.CastTo<Requests.UrlReservationRequest>();

                // CancellationToken.None means the deletion cannot be cancelled from this step
                // once it has started.
                UrlReservationOperations.DeleteUrlReservations(request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch(Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on delete URL reservation.");
            }

            return response;
        }
    }
}
