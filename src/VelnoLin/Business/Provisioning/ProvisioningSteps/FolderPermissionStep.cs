/*
 * Runs the file-and-folder permission check as one job-engine action step, turning the operation's
 * outcome or any thrown exception into a Response instead of letting it propagate.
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

    public class FolderPermissionStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            // Stays null if the cast throws, so in that case the error response is built without
            // request details.
            FileAndFolderPermissionRequest activatedRequest = null;

            try
            {
                activatedRequest = inputRequest.CastTo<FileAndFolderPermissionRequest>();
                // Warnings and errors come back as out values rather than as exceptions, and the
                // call cannot be cancelled.
                FileAndFolderPermissionOperations.CheckSetFileAndFolderPermission(activatedRequest, out var warnings, out var errors, CancellationToken.None);
                response = new Response { Succeeded = true }.AppendInfo(activatedRequest).AppendWarning(warnings).AppendError(errors);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, activatedRequest, $"Error on folder permission step.");
            }

            return response;
        }
    }
}
