/*
 * Runs database setup for a provisioning job as one action step, so that failures reach the job
 * engine as an error Response rather than as an exception.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Threading;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;
    using VelnoLin.Tools.Extensions;

    public class CreateDatabaseStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response = new Response();
            SetupDatabaseRequest request = null;

            try
            {
                request = inputRequest.CastTo<SetupDatabaseRequest>();

                // Execute is synchronous, so the asynchronous SetupDatabaseAsync is handed to
                // CallSynchronous with an uncancellable token; the collection of user modification
                // results it returns is discarded, so only success or failure is reported.
                AsyncExtensions.CallSynchronous<SetupDatabaseRequest, System.Collections.Generic.IReadOnlyCollection<VelnoLin.Infrastructure.DatabaseManagement.SqlServer.UserModificationResult>>(SetupDatabaseOperations.SetupDatabaseAsync, request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception e)
            {
                response = Response.CreateErrorResponse(e, request, "Error on creating database.");
            }

            return response;
        }
    }
}
