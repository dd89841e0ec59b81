/*
 * Creates an ODBC data source from the request as a job engine action step, reporting success with
 * the request's details or failure with the caught exception.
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

    public class OdbcDatasourceStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response = new Response();
            OdbcDatasourceRequest request = null;
            try
            {
                request = inputRequest.CastTo<OdbcDatasourceRequest>();

                // With CancellationToken.None the creation cannot be cancelled from this step;
                // reaching the next line means it completed without throwing.
                OdbcDatasourceOperations.CreateDataSource(request, CancellationToken.None);

                response = new Response { Succeeded = true }.AppendInfo(request);
            }
            catch(Exception e)
            {
                response = Response.CreateErrorResponse(e, request, "Error on creating ODBC datasource.");
            }

            return response;
        }
    }
}
