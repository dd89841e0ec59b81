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
    public class WindowsServiceUninstallStep : IActionStep
    {
        public VelnoLin.Services.Core.Response Execute(IActionRequest inputRequest)
        {
            // Declared before the try so the catch can hand it to the error response; it is null
            // when the cast fails.
            UninstallWindowsServiceRequest request = default;

            Response response;

            try
            {
                request = inputRequest.CastTo<UninstallWindowsServiceRequest>();

                // Success is assumed up front, and an exception from the uninstall below
                // overwrites this response, so success reaches the caller only if the service
                // removal returns normally.
                response =
                    new Response { Succeeded = true }
                        .AppendInfo(request);

                WindowsServiceOperations.UninstallWindowsService(request, CancellationToken.None);
            }
            catch (Exception exception)
            {
                // Every exception, including a failed cast to UninstallWindowsServiceRequest, ends
                // here as an error response instead of escaping Execute.
                response = Response.CreateErrorResponse(exception, request, "Error on uninstalling Windows service.");
            }

            return response;
        }
    }
}
