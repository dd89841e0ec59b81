namespace Evvovik.Business.MediaRelocation.Client
{
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;
    using Evvovik.Business.MediaRelocation.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

    /// <summary>
    /// Media Relocation module
    /// </summary>
    [FenterixModule(ModuleName = "Business.MediaRelocation.Client", IncludeInRoles = "Client")]
    public class MediaRelocationModule : FenterixModuleBase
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
            // Client implementations
            container.Register<IMediaRelocatorModel, MediaRelocatorModel>();
            container.Register<IMediaRelocator, MediaRelocator>();
            // The name must equal the host name registered by the server module so the proxy binds
            // to that endpoint.
            container.RegisterClientProxy<IOutsourcedMediaMigrationDataService>("mediaMigration");

            // The workflow is a singleton, so the same instance and its injected helpers serve
            // every call.
            container.RegisterSingletonInstance<IMediaRelocationWorkflow, MediaRelocationClientWorkflow>();
        }

        #endregion
    }
}
