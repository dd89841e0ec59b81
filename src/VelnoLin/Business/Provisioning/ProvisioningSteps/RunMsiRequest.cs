/*
 * Holds an installer package path and its argument string for an MSI run step.
 * ToLogMessageInternal shows both values, and the Assert extension checks them before the step
 * uses them.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System.IO;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class RunMsiRequest : IActionRequest, IRequest, IRunMsi
    {
        public RunMsiRequest(string msiPath, string msiArguments)
        {
            // Both values are stored exactly as given, with no quoting or trimming.
            MsiPath = msiPath;
            MsiArguments = msiArguments;
        }

        public string MsiPath { get; private set; }
        public string MsiArguments { get; private set; }

        public string ToLogMessageInternal()
        {
            // The arguments are logged exactly as given, so anything passed in them shows up in
            // the log.
            return $"Msi file path: '{this.MsiPath}', Msi file arguments: '{this.MsiArguments}'";
        }
    }

    public static class RunMsiRequestExtensions
    {
        /// <summary>
        /// Null arguments are rejected, but an empty string is allowed so a package can run with no
        /// extra arguments.
        /// </summary>
        public static void Assert(this RunMsiRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.MsiPath, () => request.MsiPath);
            // The blank check above runs first, so File.Exists is only asked about a path that
            // holds text.
            Assertion.IsTrue(File.Exists(request.MsiPath), "{0} not found", request.MsiPath);
            Assertion.NotNull(request.MsiArguments, () => request.MsiArguments);
        }
    }
}
