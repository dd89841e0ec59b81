/*
 * Validates the request and checks for cancellation, then launches request.MsiPath with
 * request.MsiArguments through shell execute and waits for it to finish, throwing
 * ProvisioningException when the process handler reports an error.
 */
namespace VelnoLin.Business.Provisioning.Operations
{
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.ProvisioningSteps;
    using VelnoLin.Business.Provisioning.Validators;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.Core.Processes;
    using VelnoLin.Infrastructure.Core.WindowsRegistry;
    using System.Threading;

    public abstract class RunMsiOperations
    {
        public static void RunMsi(IRunMsi request, CancellationToken cancellationToken)
        {
            RunMsiValidation.Assert(request);

            cancellationToken.ThrowIfCancellationRequested();
            // Shell execute lets a package path be opened through its file association. The
            // returned exit code is discarded, so only a non-empty errorMessage from the handler
            // fails this step.
            ProcessHandler.StartProcessAndWait(request.MsiPath, request.MsiArguments, string.Empty, ProcessHandler.Options.UseShellExecute, out string errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }
            else
            {
                throw new Infrastructure.Core.Exceptions.ProvisioningException("Cannot run msi file. " + errorMessage);
            }
        }
    }
}
