/*
 * An action step that casts the incoming request to the port-adjustment request type and adjusts
 * the local SQL Server instance TCP port. It always returns a Response, success or error, instead
 * of letting an exception escape.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Operations;
    using VelnoLin.Business.Provisioning.Requests;
    using VelnoLin.Services.Core;
    using System;
    using System.Threading;

    public class LocalSqlServerInstanceTcpPortAdjustmentStep : IActionStep
    {
        public Response Execute(IActionRequest request)
        {
            var result = new Response();

            try
            {
                // Runs with CancellationToken.None, so the adjustment can't be cancelled from
                // here; anything thrown, including by the cast, is caught below.
                LocalSqlServerInstanceTcpPortAdjustmentOperations.AdjustSqlServerInstanceTcpPort(request.Cast<LocalSqlServerInstanceTcpPortAdjustmentRequest>(), CancellationToken.None);

                result = new Response
                    {
                        Succeeded = true
                    }
                    .AppendInfo(request);
            }
            catch (Exception ex)
            {
                // The incoming, uncast request is passed, so error info is available even when the
                // cast is what failed.
                result = Response.CreateErrorResponse(ex, request, "Error adjusting local sql server instance port.");
            }

            return result;
        }
    }
}
