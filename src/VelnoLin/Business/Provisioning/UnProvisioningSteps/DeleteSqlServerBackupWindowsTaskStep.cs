using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Services.Core;
using System;
using System.Threading;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Represents the step of UnProvisioning for deleting a windows task for SQL Server backup
    /// </summary>
    public class DeleteSqlServerBackupWindowsTaskStep : IActionStep
    {
        /// <summary>
        /// Deletes a windows task for SQL Server backup
        /// </summary>
        /// <param name="inputRequest"></param>
        /// <returns></returns>
        public Response Execute(JobEngine.ActionSteps.IActionRequest inputRequest)
        {
            Response response = default;
            DeleteWindowsTaskRequest request = null;

            try
            {
                // Unlike the other steps, this uses Cast and not CastTo, so the type checks made
                // by CastTo are not applied here.
                request = inputRequest.Cast<DeleteWindowsTaskRequest>();

                // With CancellationToken.None, the task deletion cannot be cancelled once it
                // begins.
                WindowsTaskOperations.DeleteWindowsTask(request, CancellationToken.None);
            
                response = new Response() { Succeeded = true }
                    .AppendInfo(request);
            }
            catch (Exception ex)
            {
                // The catch also covers a failed cast, and in that case request is still null when
                // it is passed in.
                response = Response.CreateErrorResponse(ex, request, "Error on deleting SQL Server backup windows task.");
            }

            return response;
        }
    }
}
