/*
 * Names the three outcomes of checking for another running instance, including a failed check.
 */
using VelnoLin.Infrastructure.Core.Processes.UniqueInstances;

namespace VelnoLin.Infrastructure.Core.Processes.UniqueInstances
{
    public enum UniqueProcessInstanceCheckEnum
    {
        NoOtherInstanceIsAlreadyRunning,
        AnotherInstanceIsAlreadyRunning,
        CheckResultedInAnError
    }
}
