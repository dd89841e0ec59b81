/*
 * Runs the XG server configuration migration and returns a Response that carries its warnings on
 * both success and failure, so diagnostics gathered so far survive an exception.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Collections.Generic;
    using System.Threading;
    using VelnoLin.Business.Provisioning.JobEngine;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;
    using System;

    public class XgServerConfigurationMigrationStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response = new Response();
            // Starts as an empty list rather than null so the catch block can read it: if the
            // operation throws before assigning its out argument, this empty list is what gets
            // appended.
            List<string> listWarnings = new List<string>();
            Requests.XgServerConfigurationMigrationRequest request = null;

            try
            {
                request = inputRequest.CastTo<Requests.XgServerConfigurationMigrationRequest>();

                XgServerConfigurationMigrationOperations.DoMigration(request, out listWarnings, CancellationToken.None);
                response = new Response { Succeeded = true }.AppendInfo(request).AppendWarning(listWarnings);
            }
            catch (Exception e)
            {
                response = Response.CreateErrorResponse(e, request, "Error on XG server configuration migration.").AppendWarning(listWarnings);
            }

            return response;
        }
    }
}
