/*
 * Immutable request for creating a scheduled Windows task. The constructor captures the program to
 * run, its optional arguments, the account and password to run it under, a time of day, a day
 * interval and an author. Read-only properties return these values unchanged through
 * ICreateWindowsTask. ToLogMessageInternal passes that interface view to the shared
 * LogMessageExtensions formatter to build the log text.
 */
using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class CreateWindowsTaskRequest : IActionRequest, ICreateWindowsTask
    {
        private readonly string name;
        private readonly string executingProgram;
        private readonly string commandLineArguments;
        private readonly string account;
        private readonly string password;
        private readonly DateTime timeOfDay;
        private readonly short daysInterval;
        private readonly string taskAuthor;

        /// <summary>
        /// commandLineArguments is optional and stays null when omitted, so anything reading
        /// CommandLineArguments must handle null; no argument is validated here.
        /// </summary>
        public CreateWindowsTaskRequest(string name, string executingProgram, string account, string password, DateTime timeOfDay, short daysInterval, string taskAuthor, string commandLineArguments = null)
        {
            this.name = name;
            this.executingProgram = executingProgram;
            this.account = account;
            this.password = password;
            this.timeOfDay = timeOfDay;
            this.daysInterval = daysInterval;
            this.taskAuthor = taskAuthor;
            this.commandLineArguments = commandLineArguments;
        }


        public string ToLogMessageInternal()
        {
            // The explicit cast picks the formatter written for ICreateWindowsTask, because the
            // class is also an IActionRequest; the other request classes use the same pattern with
            // their own interface.
            return LogMessageExtensions.ToLogMessageInternal((ICreateWindowsTask)this);
        }

        public string Name
        {
            get { return name; }
        }

        public string ExecutingProgram
        {
            get { return executingProgram; }
        }

        public string CommandLineArguments
        {
            get { return commandLineArguments; }
        }


        public string Account
        {
            get { return account; }
        }

        public string Password
        {
            get { return password; }
        }

        public DateTime TimeOfDay
        {
            get { return timeOfDay; }
        }

        public short DaysInterval
        {
            get { return daysInterval; }
        }

        public string TaskAuthor
        {
            get { return taskAuthor; }
        }
    }
}
