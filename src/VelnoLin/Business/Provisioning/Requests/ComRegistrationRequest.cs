/*
 * Immutable request for running a batch file, holding the file, its arguments and the working
 * directory, all set once by the constructor. It acts both as an action request and as a
 * batch-execution operation.
 */
namespace VelnoLin.Business.Provisioning.Requests
{
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Extensions;
    using VelnoLin.Services.Core;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

    public class ComRegistrationRequest : IActionRequest, IComBatchExecutionOperation
    {
        public ComRegistrationRequest(string batchFile, string arguments, string workingDirectory)
        {
            Arguments = arguments;
            BatchFile = batchFile;
            WorkingDirectory = workingDirectory;
        }

        public string Arguments { get; }

        public string BatchFile { get; }

        public string WorkingDirectory { get; }

        public string ToLogMessageInternal()
        {
            // The cast selects the IComBatchExecutionOperation extension overload, not any other
            // overload this object could match.
            return LogMessageExtensions.ToLogMessageInternal((IComBatchExecutionOperation)this);
        }
    }
}
