using System;
using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Restore database from a legacy backup, allowing full overwrites to happen
    /// </summary>
    public class LegacyDatabaseRestoreStep : IActionStep
    {
        /// <summary>
        /// Restore database from a legacy backup, allowing full overwrites to happen
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public Response Execute(IActionRequest inputRequest)
        {
            // Declared outside the try so the catch can pass it to the error response; it stays
            // null if the cast fails.
            LegacyDatabaseRestoreRequest request = null;
            Response response = null;

            try
            {
                request = inputRequest.CastTo<LegacyDatabaseRestoreRequest>();

                // CancellationToken.None means the restore runs to completion once started;
                // nothing here can stop it partway.
                LegacyDatabaseRestoreOperations.RestoreDatabase(request, CancellationToken.None);

                response = new Response() { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception ex)
            {
                // Every exception becomes an error response instead of propagating, so the job
                // engine sees a failed step rather than a crash.
                response = Response.CreateErrorResponse(ex, request, "Error on database restore step.");
            }

            return response;
        }
    }
}
