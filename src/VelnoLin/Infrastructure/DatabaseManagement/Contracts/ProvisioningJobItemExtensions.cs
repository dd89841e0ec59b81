using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines extensions for <see cref="ProvisioningJobItem"/>.
    /// </summary>
    public static class ProvisioningJobItemExtensions
    {
        /// <summary>
        /// Validates an instance of the <see cref="ProvisioningJobItem"/>
        /// </summary>
        /// <param name="item">Specifies an instance of <see cref="ProvisioningJobItem"/> that will be validated.</param>
        public static void Assert(this ProvisioningJobItem item)
        {
            // Only null is rejected; empty Guids, null names and unset ports all pass this check.
            Assertion.NotNull(item, () => item);
        }

        /// <summary>
        /// Exports an <see cref="ProvisioningJobItem"/> to log values.
        /// </summary>
        /// <param name="item">Specifies an instance of <see cref="ProvisioningJobItem"/> from which log message will be created.</param>
        /// <returns>A log message for the provided <see cref="ProvisioningJobItem"/>.</returns>
        public static string ToLogMessage(this ProvisioningJobItem item)
        {
            // Null yields a fixed text instead of throwing. Only identity, package, version,
            // tenant and the job and target type codes are logged; the credential properties such
            // as DbSqlServerAdminPassword are never included. Guid.Empty prints as all zeros and a
            // null string as empty quotes.
            return item == null
                ? "Provisioning item: null."
                : string.Format("Id: '{0}'. Package id: '{1}'. Package: '{2}'. Version id: '{3}'. Version: '{4}'. Tenant: '{5}'. Job type: '{6}'. Target type: '{7}'.",
                    item.Id,
                    item.PackageId,
                    item.Package,
                    item.VersionId,
                    item.Version,
                    item.Tenant,
                    item.JobType,
                    item.TargetType);
        }
    }
}
