/*
 * Gathers into one list the bootstrapper configurations a container setup applies: the shared
 * client-role, essential, initialization-service and REST-client ones, plus the migration's own.
 */
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

using System.Collections.Generic;

namespace ConfigMigration.Bootstrapper
{
    /// <summary>
    /// Supplies the configuration list in a fixed order, with the migration-specific registrations
    /// placed last.
    /// </summary>
    public static class BootstrapperConfigMigrationFactory
    {
        /// <summary>
        /// A new list and new configuration instances are built on every call, so a caller may
        /// change the result without affecting later calls.
        /// </summary>
        public static IEnumerable<IFenterixBootstrapperConfiguration> GetConfiguration()
        {
            return new List<IFenterixBootstrapperConfiguration>
                   {
                       new BootstrapperClientRoleConfiguration(),
                       new BootstrapperEssentialConfiguration(),
                       new BootstrapperInitializationServiceConfiguration(),
                       new BootstrapperRestClientConfiguration(),
                       new BootstrapperConfigMigration()
                   };
        }
    }
}
