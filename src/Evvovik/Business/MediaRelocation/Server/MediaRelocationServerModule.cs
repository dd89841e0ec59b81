namespace Evvovik.Business.MediaRelocation.Server
{
    using System.ServiceModel;
    using VelnoLin.Data.Management.NHibernate;
    using VelnoLin.Data.Management.NHibernate.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Communication;
    using VelnoLin.Tools.Extensions.Communication;
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;
    using Evvovik.Business.MediaRelocation.Contracts;

    /// <summary>
    /// Media Relocation Server Module
    /// </summary>
    [FenterixModule(ModuleName = "Business.MediaRelocation.Server", IncludeInRoles = "Server")]
    public class MediaRelocationServerModule : FenterixModuleBase
    {
        #region Methods

        /// <summary>
        /// Invoked before initialization of the modules.
        /// Treat this method as a constructor but with all modules registered in the container.
        /// </summary>
        /// <param name="container">
        /// The dependency injection container.
        /// </param>
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // The share path is read once at startup and passed into the service; a later change
            // of the share is not picked up until the module is initialised again.
            var mediaShare = new MediaShare();

            // The service is created and registered as a singleton before the host is registered,
            // because the host factory below resolves it from the container.
            container.RegisterSingletonInstance<IOutsourcedMediaMigrationDataService>(
                new OutsourcedMediaMigrationDataService(container.Resolve<INHibernateSessionFactory>(), mediaShare.UncPath, container.Resolve<ILoggerService>()));

            var host = container.Resolve<IServiceHostRegistrar>();
            // The endpoint name must match the name the client proxy is registered with, otherwise
            // the client cannot reach this service.
            host.RegisterHost(() => container.Resolve<IOutsourcedMediaMigrationDataService>(), "mediaMigration", new ServiceMetadata<IOutsourcedMediaMigrationDataService>());
        }

        #endregion
    }
}
