/*
 * Runs the demo data import as a job engine step and reports the outcome as a Response that
 * carries only the request details, since the operation returns nothing else.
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

    public class ImportDemoDataStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            Response response;
            ImportDemoDataRequest request = null;

            try
            {
                request = inputRequest.CastTo<ImportDemoDataRequest>();

                // The success response is built before the import runs; if the import throws, the
                // catch replaces it, so it is returned only when the import completes.
                response = new Response { Succeeded = true }.AppendInfo(request);
                ImportDemoDataOperations.ImportDemoData(request, CancellationToken.None);
            }
            catch (Exception exception)
            {
                response = Response.CreateErrorResponse(exception, request, "Error on importing demo data.");
            }

            return response;
        }
    }
}
