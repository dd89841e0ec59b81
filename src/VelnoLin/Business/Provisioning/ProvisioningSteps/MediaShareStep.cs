/*
 * Sets up a media share as a job engine step by running the asynchronous setup synchronously with
 * a new setup service. It returns a Response holding the request details and the resulting hints,
 * and each failure branch also attaches hints.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Business.Provisioning.Services;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Services.Core;
    using VelnoLin.Tools.Extensions;

    public class MediaShareStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            // Starts as an empty list so every catch branch can append hints; when the setup call
            // throws, the assignment never happens and the empty list is what gets appended.
            ICollection<Hint> hints = new List<Hint>();
            Response response;
            Requests.MediaShareRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.MediaShareRequest>();
                var mediaShareSetupOperations = new SetupMediaShareOperations(new MediaShareSetupService());

                hints = AsyncExtensions.CallSynchronous<Requests.MediaShareRequest, ICollection<Hint>>(mediaShareSetupOperations.SetupMediaShareAsync, request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request).AppendHint(hints);
            }
            catch (MediaShareValidationException ex)
            {
                // The two specific exception types build the error from the exception message
                // alone, while the final branch passes the exception itself together with a fixed
                // text.
                response = Response.CreateErrorResponse(request, ex.Message).AppendHint(hints);
            }
            catch (ProvisioningException ex)
            {
                response = Response.CreateErrorResponse(request, ex.Message).AppendHint(hints);
            }
            catch (Exception ex)
            {
                response = Response.CreateErrorResponse(ex, request, "Error on creating media share.").AppendHint(hints);
            }

            return response;
        }
    }
}
