/*
 * Validates restore requests with the same checks as backups, but with a non-empty restore name
 * instead, and adds a legacy variant that also requires a non-empty PdataPath.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DatabaseRestoreValidation
    {
        public static void Assert(this IDatabaseRestore request)
        {
            Assertion.NotNull(request, () => request);

            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
            request.TargetLocation.Assert();
            request.SourceDatabaseDescriptor.Assert();
            Assertion.NotNullOrEmpty(request.RestoreDatabaseName, () => request.RestoreDatabaseName);
        }

        /// <summary>
        /// The cast makes the call bind to the IDatabaseRestore overload; without it,
        /// request.Assert() would resolve to this same method and recurse.
        /// </summary>
        public static void Assert(this ILegacyDatabaseRestore request)
        {
            ((IDatabaseRestore)request).Assert();

            Assertion.NotNullOrEmpty(request.PdataPath, () => request.PdataPath);
        }

    }
}
