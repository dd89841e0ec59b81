/*
 * Immutable request that names a Windows task to delete. The name is fixed by the constructor.
 */
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class DeleteWindowsTaskRequest : IActionRequest, IDeleteWindowsTask
    {
        public DeleteWindowsTaskRequest(string name)
        {
            Name = name;
        }

        public string ToLogMessageInternal()
        {
            // The cast selects the IDeleteWindowsTask overload of the shared log extension.
            return LogMessageExtensions.ToLogMessageInternal((IDeleteWindowsTask)this);
        }

        public string Name { get; }
    }
}
