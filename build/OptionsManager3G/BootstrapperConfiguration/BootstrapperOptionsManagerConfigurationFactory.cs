/*
 * Builds a new list of five bootstrapper configuration objects on each call: client role,
 * essential, initialization service, REST client, then options manager. Callers get fresh
 * instances and can modify the list without affecting later calls.
 */
#region

using System.Collections.Generic;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using SIDEXISNG.OptMan;

#endregion

namespace SIDEXISNG.BootstrapperConfiguration

{
    /// <summary>
    ///     Factory for getting the container configuration
    /// </summary>
    public static class BootstrapperOptionsManagerConfigurationFactory
    {
        #region Members

        /// <summary>
        ///     Returns the configuration for the container.
        /// </summary>
        public static IEnumerable<IFenterixBootstrapperConfiguration> GetConfiguration()
        {
            // A List keeps insertion order, so anything enumerating the result sees these
            // configurations in exactly this sequence.
            return new List<IFenterixBootstrapperConfiguration>
            {
                {new BootstrapperClientRoleConfiguration()},
                {new BootstrapperEssentialConfiguration()},
                {new BootstrapperInitializationServiceConfiguration()},
                {new BootstrapperRestClientConfiguration()},
                {new BootstrapperOptionsManagerConfiguration()},
            };
        }

        #endregion
    }
}
