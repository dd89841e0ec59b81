/*
 * Wraps the asynchronous SQL Server login adjustment as a synchronous job step. The generic
 * request is cast to SqlServerLoginAdjustmentRequest, and the outcome is reported as a Response.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Extensions;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Job step for adjusting SQL Server logins.
    /// </summary>
    public class SqlServerLoginAdjustmentStep : IActionStep
    {
        /// <inheritdoc/>
        public Response Execute(IActionRequest inputRequest)
        {
            SqlServerLoginAdjustmentRequest request = null;
            try
            {
                request = inputRequest.CastTo<SqlServerLoginAdjustmentRequest>();

                // Execute returns a Response rather than a task, so the asynchronous call goes
                // through CallSynchronous. Its value is discarded, so success here only means that
                // nothing threw.
                _ = SqlServerLoginAdjustmentOperations.AdjustSqlServerLoginsAsync(request, CancellationToken.None).CallSynchronous();
                
                return new Response() { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception ex)
            {
                // The request is null in this response when the cast failed, and set when the
                // adjustment itself failed.
                return Response.CreateErrorResponse(ex, request, $"Error on provisioning SQL Server login adjustment.");
            }
        }
    }
}
