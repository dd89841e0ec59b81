/*
 * Gives each bootstrapper and shutdown hook an empty virtual default, so a subclass overrides only
 * the stages it needs.
 */
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    public abstract class FenterixBootstrapperConfigurationBase : IFenterixBootstrapperConfiguration, IShutdownSupportingBootstrapper
    {
        /// <summary>
        /// Since the base body is empty, an override loses nothing by not calling base.
        /// </summary>
        public virtual void ConfigureContainer(IFenterixContainer container)
        {
        }

        public virtual void InitializeComponents(IFenterixContainer container)
        {
        }

        public virtual void InitializeModules(IFenterixContainer container)
        {
        }

        public virtual Task InitializeModulesAsync(IFenterixContainer container, TaskScheduler taskScheduler)
        {
            // Returns a task from an empty thread-pool delegate, so callers can await this stage
            // even when a subclass adds no module work.
            return Task.Run(() => { });
        }

        public virtual void ConfigureRegionAdapterMappings(IFenterixContainer container, IFenterixRegionAdapterMappings mappings)
        {
        }

        public virtual void BeginStopNotificationAndEvents(IFenterixContainer container)
        {
        }

        public virtual void EndStopNotificationAndEvents(IFenterixContainer container)
        {
        }
    }
}
