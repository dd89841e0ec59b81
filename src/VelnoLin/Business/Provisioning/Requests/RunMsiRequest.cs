/*
 * Request for running an MSI package: it exposes a package path and an argument string through
 * IRunMsi, and gets its log text from the IRunMsi formatter in LogMessageExtensions.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class RunMsiRequest : IActionRequest, IRunMsi
    {
        private readonly string msiPath;
        private readonly string msiArguments;

        public string MsiPath
        {
            get { return msiPath; }
        }

        public string MsiArguments
        {
            get { return msiArguments; }
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IRunMsi)this);
        }
    }
}
