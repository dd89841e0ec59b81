/*
 * Removes a scheduled SQL Server backup task during unprovisioning, as a job-engine action step.
 * Execute validates the request, asks TaskSchedulerHandler whether a task with the request's Name
 * exists, and deletes it only if so, so a missing task counts as success. Errors from either
 * scheduler call return an error Response, and exceptions are caught into one.
 */
using VelnoLin.Infrastructure.Advanced.TaskSchedulerManagement;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using System;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class DeleteSqlServerBackupStep : IActionStep
    {
        #region IActionStep implementation

        public Response Execute(IActionRequest inputRequest)
        {
            // Kept outside the try so the catch can attach it to the error response; null if the
            // cast throws.
            SqlServerBackupRequest request = null;

            try
            {
                request = inputRequest.Cast<SqlServerBackupRequest>();
                request.Assert();

                string errorMessage;
                var taskSchedulerHandler = new TaskSchedulerHandler();
                var taskExists = taskSchedulerHandler.TaskExists(request.Name, out errorMessage);

                // A failed lookup stops the step before any delete is tried.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response.CreateErrorResponse(request,
                        "Cannot check whether SQL Server backup task exists. {0}",
                        errorMessage);
                }

                // Skipping the delete when no task exists lets repeated runs succeed.
                if (taskExists)
                {
                    taskSchedulerHandler.DeleteTask(request.Name, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return Response.CreateErrorResponse(request,
                            "Cannot delete existing SQL Server backup task. {0}",
                            errorMessage);
                    }
                }

                return new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception ex)
            {
                return Response.CreateErrorResponse(ex, request, "Error on creating SQL Server backup task.");
            }

        }

        #endregion
    }
}
