/*
 * Connects bootstrapper start and stop to the module initialization service. At start it passes a
 * registered site manager to the site factory singleton, then initializes modules with the
 * container; at stop it shuts that service down.
 */
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// BootstrapperInitializationServiceConfiguration class.
    /// </summary>    
    public class BootstrapperInitializationServiceConfiguration : FenterixBootstrapperConfigurationBase
    {
        /// <summary>
        /// Initialize modules
        /// </summary>
        /// <param name="container">IFenterixContainer</param>
        public override void InitializeModules(IFenterixContainer container)
        {
            // Registering a site manager is optional; without one, the factory's site manager is
            // left as it was.
            if (container.IsTypeRegistered<ISiteManager>())
            {
                SiteFactory.GetInstance().SiteManager = container.Resolve<ISiteManager>();
            }

            // This runs after the assignment, so modules can already reach the site manager
            // through the factory.
            container.Resolve<IModuleInitializationService>().Initialize(container);
        }

        /// <summary>
        /// Shuts down the module initialization service.
        /// </summary>
        /// <param name="container">The container.</param>
        public override void BeginStopNotificationAndEvents(IFenterixContainer container)
        {
            container.Resolve<IModuleInitializationService>().Shutdown();
        }
    }
}
