/*
 * Validates a database setup request and its nested descriptors through Assert extension
 * overloads. The request overload checks its own fields, then calls the descriptor overload once
 * per user adjustment, and checks the drop entries inline. Field names are passed as nameof
 * strings.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class SetupDatabaseValidation
    {
        public static void Assert(this ISetupDatabase databaseCreation)
        {
            Assertion.NotNull(databaseCreation.MasterDatabaseDescriptor, nameof(ISetupDatabase.MasterDatabaseDescriptor));
            Assertion.NotNullOrWhiteSpace(databaseCreation.DatabaseName, nameof(ISetupDatabase.DatabaseName));
            Assertion.NotNullOrWhiteSpace(databaseCreation.DatabaseOwnerLoginName, nameof(ISetupDatabase.DatabaseOwnerLoginName));
            Assertion.NotNull(databaseCreation.DatabaseUserAdjustmentDescriptors, nameof(ISetupDatabase.DatabaseUserAdjustmentDescriptors));

            // An empty collection passes without any per-user checks.
            foreach (var databaseUserDescriptor in databaseCreation.DatabaseUserAdjustmentDescriptors)
                databaseUserDescriptor.Assert();

            // This check comes before the loop because a foreach over a null collection would
            // throw.
            Assertion.NotNull(databaseCreation.UserDropDescriptors, nameof(ISetupDatabase.UserDropDescriptors));
            foreach (var userDropDescriptor in databaseCreation.UserDropDescriptors)
                Assertion.NotNullOrWhiteSpace(userDropDescriptor, nameof(userDropDescriptor));
        }

        /// <summary>
        /// Roles only need to be non-null, so an empty role list passes.
        /// </summary>
        public static void Assert(this SetupDatabaseUserDescriptor descriptor)
        {
            Assertion.NotNullOrWhiteSpace(descriptor.UserName, nameof(SetupDatabaseUserDescriptor.UserName));
            Assertion.NotNull(descriptor.DatabaseRoles, nameof(SetupDatabaseUserDescriptor.DatabaseRoles));
        }
    }
}
