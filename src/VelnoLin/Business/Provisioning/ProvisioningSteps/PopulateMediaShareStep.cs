/*
 * Populates a media share as one action step. Two known exception types become error responses
 * that carry their own message and error descriptor, and any other exception becomes a generic
 * error response.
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

    public class PopulateMediaShareStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            Requests.PopulateMediaShareRequest activatedRequest = null;

            try
            {
                activatedRequest = inputRequest.CastTo<Requests.PopulateMediaShareRequest>();
                // A new operations instance is created for each call, so no instance state carries
                // over between executions.
                new PopulateMediaShareOperations(null).PopulateMediaShare(activatedRequest, CancellationToken.None);
                response = new Response { Succeeded = true }.AppendInfo(activatedRequest);
            }
            catch (MediaShareValidationException exception)
            {
                response = Response.CreateErrorResponse(activatedRequest, exception.Message, exception.ErrorDescriptor);
            }
            catch (ProvisioningStepException exception)
            {
                response = Response.CreateErrorResponse(activatedRequest, exception.Message, exception.ErrorDescriptor);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, activatedRequest, $"Error on populating media share.");
            }

            return response;
        }
    }
}
