/*
 * Exception whose message reports that a process instance is already running.
 */
using System;

namespace VelnoLin.Infrastructure.Core.Processes.UniqueInstances
{
    public class ProcessInstanceIsAlreadyRunningException : Exception
    {
        public ProcessInstanceIsAlreadyRunningException(string additionalInfo) : base(additionalInfo)
        {
        }
    }
}
