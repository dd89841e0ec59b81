/*
 * Creates a Windows task for a SQL Server backup as a job step. The generic request is cast to
 * CreateWindowsTaskRequest and passed to WindowsTaskOperations.CreateWindowsTask. The result is
 * wrapped in a Response that carries the request, whether the call succeeds or throws.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Job step for creating a SQL Server backup task.
    /// </summary>
    public class CreateSqlServerBackupWindowsTaskStep : IActionStep
    {
        /// <inheritdoc/>
        public Response Execute(IActionRequest inputRequest)
        {
            // Declared outside the try so the catch can attach it to the error response. It stays
            // null if the cast itself throws.
            CreateWindowsTaskRequest createTaskRequest = null;
            try
            {
                createTaskRequest = inputRequest.CastTo<CreateWindowsTaskRequest>();

                WindowsTaskOperations.CreateWindowsTask(createTaskRequest, CancellationToken.None);

                return new Response() { Succeeded = true }.AppendInfo(createTaskRequest);
            }
            catch (Exception ex)
            {
                return Response.CreateErrorResponse(ex, createTaskRequest, $"Error on creating SQL Server backup task.");
            }
        }
    }
}
