/*
 * Runs one provisioning step that creates or replaces a Windows user account from the incoming
 * request. Any exception is caught and turned into an error response carrying the request, so
 * failures never escape the step.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class WindowsUserStep : IActionStep
    {
        public WindowsUserStep()
        {
        }

        public Response Execute(IActionRequest inputRequest)
        {
            var response = default(Response);
            // Declared outside the try so the catch can pass it on; it stays null if the cast
            // itself fails.
            Requests.WindowsUserRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.WindowsUserRequest>();

                WindowsUserAccountOperations.CreateOrReplaceWindowsUser(request, default);
                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception exception)
            {
                return Response.CreateErrorResponse(exception, request, "Error on creating Windows user.");
            }

            return response;
        }
    }
}
