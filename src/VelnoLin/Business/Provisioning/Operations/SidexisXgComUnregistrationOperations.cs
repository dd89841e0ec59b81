/*
 * Runs an unregistration batch file as a process with no window and waits for it, after validating
 * the request. The XG install location is normalized before it is passed to the process. Error
 * output or a positive exit code raises a provisioning exception.
 */
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.Processes;
using static VelnoLin.Infrastructure.Core.Processes.ProcessHandler;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class SidexisXgComUnregistrationOperations
    {
        public static void ExecuteUnregistrationBatch(ISidexisXgComUnregistration comUnregistration, CancellationToken cancellationToken)
        {
            ComUnregistrationValidation.Assert(comUnregistration);

            cancellationToken.ThrowIfCancellationRequested();

            string error = null;
            var exitCode = StartProcessAndWait(
                comUnregistration.BatchFile,
                FolderHandler.NormalizeFolderName(comUnregistration.InstallLocationXg),
                comUnregistration.WorkingDirectory,
                Options.CreateNoWindow,
                out error);

            // Only positive exit codes count as failure, so a negative code with no error output
            // passes silently.
            if (!string.IsNullOrEmpty(error) || exitCode > 0)
            {
                throw new ProvisioningException($"Executing unregistration batch failed: '{exitCode}'. {error}");
            }
        }
    }
}
