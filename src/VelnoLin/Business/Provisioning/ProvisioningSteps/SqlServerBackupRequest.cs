/*
 * Sets up a scheduled daily task that runs a backup program. SqlServerBackupStep casts the
 * incoming request, validates it, then replaces any existing task of the same name with a newly
 * created one. Each scheduler call reports problems through an out error string. The step turns
 * the first non-empty error into an error response and stops. Exceptions from the cast, the
 * assertions or the scheduler are caught and also become error responses, so Execute returns a
 * Response on every path.
 */
using System;
using System.IO;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class SqlServerBackupStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            // The request is declared before the try so the catch can include it in the error
            // response; it is still null if the cast throws.
            SqlServerBackupRequest request = null;
            try
            {
                request = ObjectExtensions.Cast<SqlServerBackupRequest>(inputRequest);
                request.Assert();

                string error;
                Infrastructure.Advanced.TaskSchedulerManagement.TaskSchedulerHandler taskSchedulerHandler = new Infrastructure.Advanced.TaskSchedulerManagement.TaskSchedulerHandler();
                // An error from the existence check stops the step before any delete or create.
                var exists = taskSchedulerHandler.TaskExists(request.Name, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    return Response.CreateErrorResponse(request, "Cannot check whether SQL Server backup task exists. {0}", error);
                }

                if (exists)
                {
                    // Deleting an existing task first means a rerun replaces the old task with the
                    // current settings rather than leaving it in place.
                    taskSchedulerHandler.DeleteTask(request.Name, out error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return Response.CreateErrorResponse(request, "Cannot delete existing SQL Server backup task. {0}", error);
                    }
                }

                // The task runs ExecutingProgram under Account and Password at TimeOfDay. If this
                // fails after the delete above, the previous task has already been removed.
                taskSchedulerHandler.CreateDailyExecutionTask(request.Name, request.ExecutingProgram, string.Empty, request.Account, request.Password, request.TimeOfDay, 1, request.TaskAuthor, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    return Response.CreateErrorResponse(request, "Cannot create SQL Server backup task. {0}", error);
                }

                // The success response carries the request details through AppendInfo, just as the
                // error responses receive the request.
                return new Response { Succeeded = true }.AppendInfo(request);
            }
            catch (Exception ex)
            {
                return Response.CreateErrorResponse(ex, request, "Error on creating SQL Server backup task.");
            }
        }
    }

    public class SqlServerBackupRequest : IActionRequest, IRequest
    {
        public SqlServerBackupRequest(string name, string executingProgram, string account, string password, DateTime timeOfDay, string taskAuthor)
        {
            Name = name;
            ExecutingProgram = executingProgram;
            Account = account;
            Password = password;
            TimeOfDay = timeOfDay;
            TaskAuthor = taskAuthor;
        }

        public string Name { get; private set; }

        public string ExecutingProgram { get; private set; }

        public string Account { get; private set; }

        public string Password { get; private set; }

        public DateTime TimeOfDay { get; private set; }

        public string TaskAuthor { get; private set;}

        /// <summary>
        /// The log text leaves out the password, the task author and the time of day.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return $"Name: '{this.Name}'. Executing program: '{this.ExecutingProgram}'. Account: '{this.Account}'.";
        }
    }

    public static class SqlServerBackupRequestExtensions
    {
        public static void Assert(this SqlServerBackupRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.Name, () => request.Name);
            // File.Exists returns false for a null or empty path, so this also rejects a missing
            // ExecutingProgram. TimeOfDay and TaskAuthor are not checked.
            Assertion.IsTrue(File.Exists(request.ExecutingProgram), $"'{request.ExecutingProgram}' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.Account, () => request.Account);
            Assertion.NotNullOrWhiteSpace(request.Password, () => request.Password);
        }
    }
}
