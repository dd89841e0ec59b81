/*
 * Extends the COM registration request with an Arguments string for unregistering; its
 * ToLogMessageInternal logs only the batch file, leaving out Arguments and the working directory.
 */
using VelnoLin.Business.Provisioning.ProvisioningSteps;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class UnregisterS4ComServerRequest : ComRegistrationRequest
    {
        public string Arguments { get; private set; }

        public UnregisterS4ComServerRequest(string batchfile, string workingDirectory, string arguments) :
            base(batchfile, workingDirectory)
        {
            Arguments = arguments;
        }

        public string ToLogMessageInternal()
        {
            return string.Format("Batch file: '{0}'.", BatchFile);
        }
    }
}
