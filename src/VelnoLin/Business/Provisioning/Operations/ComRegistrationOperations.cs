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
    public abstract class ComRegistrationOperations
   {
        /// <summary>
        /// Executes the COM registration batch file using privileges of the current user.
        /// </summary>
        /// <param name="comRegistration">Com-related registration request</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public static void ExecuteRegistrationBatch(IComBatchExecutionOperation comRegistration, CancellationToken cancellationToken)
        {
            // Validation runs before the cancellation check, so an invalid request fails even when
            // cancellation was already requested.
            ComRegistrationValidation.Assert(comRegistration);

            // Cancellation is checked only once, before the batch starts, and a running batch is
            // not stopped by the token.
            cancellationToken.ThrowIfCancellationRequested();

            ComOperations.ExecuteBatch(comRegistration);
        }

        /// <summary>
        /// Grants COM privileges using privileges of the current user.
        /// </summary>
        /// <param name="comPrivileges">Com-related registration request</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public static void GrantComPrivileges(IComPrivilegesOperation comPrivileges, CancellationToken cancellationToken)
        {
            // Validation runs before the cancellation check, so an invalid request fails even when
            // cancellation was already requested.
            ComRegistrationValidation.Assert(comPrivileges);

            // Cancellation is checked only once, before the registry writes and the PowerShell
            // script start.
            cancellationToken.ThrowIfCancellationRequested();

            ComOperations.GrantStartActivationAndAccessPrivileges(comPrivileges);
        }
   }
}
