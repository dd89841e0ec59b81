/*
 * Saves the provisioning job described by the request as one engine step. A successful save yields
 * a success Response carrying the request info. Any exception, including a failed cast, becomes an
 * error Response.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;


namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class PersistJobDataStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            // Every path assigns this before the return, so the null initial value is never
            // returned by that route.
            Response response = null;
            PersistJobDataRequest request = null;

            try
            {
                request = inputRequest.CastTo<PersistJobDataRequest>();

                // No cancellation token is supplied, so the save cannot be cancelled from this
                // step.
                PersistJobDataOperations.SaveProvisioningJob(request, System.Threading.CancellationToken.None);

                // The flag is set before AppendInfo runs, so the appended info goes onto a
                // successful response.
                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on persisting job data.");
            }
            return response;
        }
    }
}
