using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Validators;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Handles COM-related operations.
    /// </summary>
    public abstract class ComUnregistrationOperations
   {
        /// <summary>
        /// Executes the COM unregistration batch file using privileges of the current user.
        /// </summary>
        /// <param name="comUnregistration">Com-related unregistration request</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public static void ExecuteUnregistrationBatch(IComBatchExecutionOperation comUnregistration, CancellationToken cancellationToken)
        {
            // Unregistration is validated by the same rules as registration, and then uses the
            // same batch runner with its exit code checks.
            ComRegistrationValidation.Assert(comUnregistration);

            // Cancellation is checked only once, before the batch starts.
            cancellationToken.ThrowIfCancellationRequested();

            ComOperations.ExecuteBatch(comUnregistration);
        }
   }
}
