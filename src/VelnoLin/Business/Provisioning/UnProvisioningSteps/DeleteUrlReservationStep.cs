/*
 * Removes URL reservations during unprovisioning, as a job-engine action step: it validates the
 * UrlReservationRequest, delegates to UrlReservationsHelper, and turns a non-empty returned
 * message or an exception into an error Response.
 */
using VelnoLin.Business.Provisioning.Helper;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using System;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class DeleteUrlReservationStep : IActionStep
    {
        #region Implementation of IActionStep

        public Response Execute(IActionRequest inputRequest)
        {
            UrlReservationRequest request = null;

            try
            {
                request = inputRequest.CastTo<UrlReservationRequest>();
                request.Assert();

                string errorMessage;
                // The helper reports failure as a returned string; null or empty is treated as
                // success.
                if (!string.IsNullOrEmpty(errorMessage = UrlReservationsHelper.DeleteUrlReservations(request)))
                {
                    return Response.CreateErrorResponse(request, "Cannot delete URL reservation. {0}", errorMessage);
                }

                return new Response { Succeeded = true }.AppendInfo(request);

            }
            catch (Exception e)
            {
                return Response.CreateErrorResponse(e, request, "Error on URL reservation.");
            }
        }

        #endregion
    }
}
