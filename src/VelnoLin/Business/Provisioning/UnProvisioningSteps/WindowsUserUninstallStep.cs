// ReSharper disable once CheckNamespace

using System;
using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class WindowsUserUninstallStep : IActionStep
    {
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            // Held outside the try so the error response can include the request; it is null if
            // the cast throws.
            WindowsUserRequest request = default;

            Response response;

            try
            {
                request = inputRequest.CastTo<WindowsUserRequest>();

                // Validation runs before deletion, so a request it rejects by throwing never
                // reaches DeleteWindowsUser, and the catch turns that rejection into an error
                // response.
                WindowsUserCreationInfoValidation.Assert(request);

                string username = request.Username;

                // Only the username is passed, so the account is deleted by name alone.
                WindowsUserAccountOperations.DeleteWindowsUser(username, CancellationToken.None);

                // Unlike the other uninstall steps here, the success response is built after the
                // operation, so it exists only once deletion has returned without throwing.
                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, request, "Error on deleting Windows user.");
            }

            return response;
        }
    }
}
