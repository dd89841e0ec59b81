/*
 * Manages Windows scheduled tasks that run a program daily. Creating a task first removes any task
 * with the same name, then registers a daily task with the request's program, arguments, account,
 * password, time of day, day interval and author. Both public methods validate the request with
 * SqlServerBackupValidation and check cancellation before making changes. They share one delete
 * routine that checks whether the task exists before deleting it. Handler errors come back as text
 * and are raised as ProvisioningException.
 */
using System;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Advanced.TaskSchedulerManagement;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class WindowsTaskOperations
    {
        public static void CreateWindowsTask(ICreateWindowsTask request, CancellationToken cancellationToken)
        {
            SqlServerBackupValidation.Assert(request);

            cancellationToken.ThrowIfCancellationRequested();

            var taskSchedulerHandler = new TaskSchedulerHandler();

            var taskName = request.Name;
            InternalDeleteWindowsTask(taskName, taskSchedulerHandler);

            // Cancellation is checked again after the old task is removed. Cancelling at this
            // point leaves no task with this name.
            cancellationToken.ThrowIfCancellationRequested();

            var taskBody = request.ExecutingProgram;
            var taskArguments = request.CommandLineArguments;

            string err;

            taskSchedulerHandler.CreateDailyExecutionTask(taskName, taskBody, taskArguments, request.Account, request.Password, request.TimeOfDay, request.DaysInterval, request.TaskAuthor, out err);
            if (String.IsNullOrEmpty(err))
            {
                return;
            }

            throw new ProvisioningException($"Cannot create Windows task \"{request.Name}\". {err}");
        }

        public static void DeleteWindowsTask(IDeleteWindowsTask request, CancellationToken cancellationToken)
        {
            SqlServerBackupValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();
            var taskSchedulerHandler = new TaskSchedulerHandler();
            InternalDeleteWindowsTask(request.Name, taskSchedulerHandler);
        }

        /// <summary>
        /// A missing task is not an error, so deleting twice succeeds. Errors are tested with
        /// IsNullOrEmpty, so error text made only of whitespace still throws.
        /// </summary>
        private static void InternalDeleteWindowsTask(string taskName, TaskSchedulerHandler taskSchedulerHandler)
        {
            string err;

            var taskExists = taskSchedulerHandler.TaskExists(taskName, out err);
            if (!String.IsNullOrEmpty(err))
            {
                throw new ProvisioningException($"Cannot check whether Windows task \"{taskName}\" exists. {err}");
            }

            if (!taskExists)
            {
                return;
            }

            taskSchedulerHandler.DeleteTask(taskName, out err);
            if (!String.IsNullOrEmpty(err))
            {
                throw new ProvisioningException($"Cannot delete existing Windows task \"{taskName}\". {err}");
            }
        }
    }
}
