using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class PersistMigrationStatusValidation
    {
        /// <summary>
        /// Validates a PersistMigrationStatusRequest and ensures all required properties are present.
        /// </summary>
        /// <param name="persistMigrationStatus"></param>
        public static void Assert(this PersistMigrationStatusRequest persistMigrationStatus)
        {
            // Only the request itself is required; none of its properties are checked, so any
            // non-null request passes.
            Assertion.NotNull(persistMigrationStatus, () => persistMigrationStatus);
        }
    }
}
