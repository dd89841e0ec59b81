using System;
using Microsoft.Win32.TaskScheduler;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools;

namespace VelnoLin.Infrastructure.Advanced.TaskSchedulerManagement
{
   /// <summary>
   /// Common actions on the TaskScheduler Administrative console
   /// </summary>
   public class TaskSchedulerHandler
   {
      #region CreateDailyExecutionTask

      /// <summary>
      /// Creates a daily execution task
      /// </summary>
      /// <param name="taskName"></param>
      /// <param name="executingProgram"></param>
      /// <param name="commandLineArguments"></param>
      /// <param name="account"></param>
      /// <param name="password"></param>
      /// <param name="timeOfDay"></param>
      /// <param name="daysInterval"></param>
      /// <param name="taskAuthor"></param>
      /// <param name="errorMessage">Error message or empty string</param>
      public void CreateDailyExecutionTask(string      taskName,        string         executingProgram, string commandLineArguments, string account, string password,
                                           DateTime    timeOfDay,       short          daysInterval,
                                           string      taskAuthor,
                                           out string  errorMessage)
      {
         try
         {
            var taskService    = new TaskService();
            
            var taskDefinition = taskService.NewTask();
            
            // Lets a run that was missed, for example while the machine was off, start as soon as
            // possible afterwards.
            taskDefinition.Settings.StartWhenAvailable = true;
            
            // StartBoundary supplies both the first date and the time of day; DaysInterval 2 runs
            // every other day starting from that date.
            var dailyTrigger = new DailyTrigger(1) { StartBoundary = timeOfDay, DaysInterval = daysInterval };
            taskDefinition.Triggers.Add(dailyTrigger);

            taskDefinition.RegistrationInfo.Author = taskAuthor;

            taskDefinition.Actions.Add(new ExecAction(executingProgram, commandLineArguments));

            // TaskCreation.Create fails if a task with this name already exists, which ends up in
            // errorMessage through the catch.
            taskService.RootFolder.RegisterTaskDefinition(taskName, taskDefinition, TaskCreation.Create, account, password, TaskLogonType.Password);

            errorMessage = string.Empty;
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on creating daily execution task '{0}'.", taskName);
         }
      }

      #endregion

      #region DeleteTask

      /// <summary>
      /// Deletes a task from the task scheduler
      /// </summary>
      /// <param name="taskName"></param>
      /// <param name="errorMessage">Error message or empty string</param>
      public void DeleteTask(string taskName, out string errorMessage)
      {
         try
         {
            var taskService = new TaskService();
            // Passing false means deleting a task that does not exist is not reported as an error.
            taskService.RootFolder.DeleteTask(taskName, false);

            errorMessage = string.Empty;
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on deleting task '{0}'.", new object[] { taskName });
         }
      }

      #endregion

      #region TaskExists

      /// <summary>
      /// Checks whether a task exists inside the task scheduler
      /// </summary>
      /// <param name="taskName"></param>
      /// <param name="errorMessage">Error message or empty string</param>
      /// <returns>True or false depending on whether task already exists</returns>
      public bool TaskExists(string taskName, out string errorMessage)
      {
         var retVal = false;

         errorMessage = string.Empty;

         try
         {
            var taskService = new TaskService();

            // Only the root folder is searched; tasks in subfolders are not found.
            retVal = taskService.RootFolder.Tasks.Exists(taskName);
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on checking whether task '{0}' exists.", new object[] { taskName });
            // On failure the result is false, the same as "does not exist", so callers must check
            // errorMessage to tell the two apart.
            retVal       = false;
         }

         return retVal;
      }
      #endregion

      #region ChangeTaskPassword

      /// <summary>
      /// In order to change a password, it is necessary to recreate by defining the definition again
      /// </summary>
      /// <param name="taskName"></param>
      /// <param name="account"></param>
      /// <param name="password"></param>
      /// <param name="errorMessage">Error message or empty string</param>
      public void ChangeTaskPassword(string taskName, string account, string password, out string errorMessage)
      {
         try
         {
            var ts = new TaskService();
            
            // If the task is missing, the lookup gives no task and the State access below throws,
            // which the catch turns into an error message.
            var task = ts.RootFolder.Tasks[taskName];

            // A running instance is stopped before re-registering, so the new credentials apply
            // from the next run.
            if (task.State == TaskState.Running)
               task.Stop();

            // Re-registering the existing definition with Update is how new credentials are
            // stored; the triggers and actions stay as they were.
            ts.RootFolder.RegisterTaskDefinition(taskName, task.Definition, TaskCreation.Update, account, password, TaskLogonType.Password);

            errorMessage = string.Empty;
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on changing password for the task '{0}'.", new object[] { taskName });
         }
      }

      #endregion
   }
}
