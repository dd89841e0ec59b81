namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using System.Threading.Tasks;

    /// <summary>
    /// this interface is used for configuration of custom bootstrappers
    /// </summary>
    public interface IFenterixBootstrapperConfiguration
    {
        /// <summary>
        /// Configures the container.
        /// </summary>
        /// <param name="container">The container.</param>
        void ConfigureContainer(IFenterixContainer container);

        /// <summary>
        /// called by the bootstrapper to initialize components.
        /// </summary>
        /// <param name="container">The container.</param>
        void InitializeComponents(IFenterixContainer container);

        /// <summary>
        /// called by the bootstrapper to load modules.
        /// </summary>
        /// <param name="container">The container.</param>
        void InitializeModules(IFenterixContainer container);

        /// <summary>
        /// called by the bootstrapper to configure the ui layout
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="mappings">Region adapter mappings to configure for use here.</param>
        void ConfigureRegionAdapterMappings(IFenterixContainer container, IFenterixRegionAdapterMappings mappings);

        /// <summary>
        /// Asynchronously prepares the workspace.
        /// </summary>
        /// <param name="container">The configured container.</param>
        /// <param name="taskScheduler">Task scheduler to use for follow-up work relying on the UI thread.</param>
        /// <returns>
        /// A task bearing information about success or failure of the operation.
        /// </returns>
        Task InitializeModulesAsync(IFenterixContainer container, TaskScheduler taskScheduler);
    }
}
