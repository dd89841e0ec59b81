using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines extensions for <see cref="EnvironmentItem"/>;
    /// </summary>
    public static class EnvironmentItemExtensions
    {
        /// <summary>
        /// Validates an instance of the <see cref="EnvironmentItem"/>
        /// </summary>
        /// <param name="environmentItem">Specifies an instance of <see cref="EnvironmentItem"/> that will be validated.</param>
        public static void Assert(this EnvironmentItem environmentItem)
        {
            // Checked first so that reading DatabaseVersion on the next line never dereferences a
            // null item.
            Assertion.NotNull(environmentItem, () => environmentItem);
            // Only the database version is required; migration and provisioning status are not
            // validated here.
            Assertion.NotNullOrWhiteSpace(environmentItem.DatabaseVersion, () => environmentItem.DatabaseVersion);
        }

        /// <summary>
        /// Exports an <see cref="EnvironmentItem"/> to log values.
        /// </summary>
        /// <param name="item">Specifies an instance of <see cref="EnvironmentItem"/> from which log message will be created.</param>
        /// <returns>A log message for the provided <see cref="EnvironmentItem"/>.</returns>
        public static string ToLogMessage(this EnvironmentItem item)
        {
            // A null item yields a fixed text instead of throwing, so this is usable in log calls
            // before Assert. A null DatabaseVersion is formatted as empty quotes.
            return item == null
                ? "Environment item: null."
                : string.Format("Database version: '{0}'. Migration status: '{1}'. Provisioning status: '{2}'.",
                    item.DatabaseVersion,
                    item.MigrationStatus,
                    item.ProvisioningStatus);
        }
    }
}
