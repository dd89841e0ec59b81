/*
 * Applies a legacy database population script as one action step. The operation reports through an
 * out flag, and that flag selects the info message; any exception becomes an error response.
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
    public class PopulateLegacyDatabaseStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            PopulateLegacyDatabaseRequest activatedRequest = null;

            try
            {
                activatedRequest = inputRequest.CastTo<PopulateLegacyDatabaseRequest>();
                // Runs with no cancellation, and the flag is read only after the call returns
                // without throwing.
                PopulateLegacyDatabaseOperations.PopulateLegacyDatabase(activatedRequest, out bool wasPopulated, CancellationToken.None);
                // A false flag yields the message naming the script as applied; a true flag yields
                // the skip message.
                if (!wasPopulated)
                {
                    response = new Response { Succeeded = true }.AppendInfo(activatedRequest).AppendInfo($"Legacy database has been updated by applying script '{activatedRequest.ScriptFilePathAndName}'.");
                }
                else
                {
                    // Uses format arguments rather than interpolation, so the script path fills
                    // the {0} placeholder.
                    response = new Response { Succeeded = true }.AppendInfo(activatedRequest).AppendInfo("Legacy database already populated. Skipping script '{0}'.", activatedRequest.ScriptFilePathAndName);
                }
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, activatedRequest, $"Error on populating legacy database.");
            }
            return response;
        }
    }
}
