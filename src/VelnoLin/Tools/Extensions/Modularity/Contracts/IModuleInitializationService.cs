namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    using System;
    using System.Collections.Generic;
    using Container.Contracts;

    /// <summary>
    /// Modules register here and are then initialized in stages. The events report readiness of
    /// single modules, readiness of all modules, and errors.
    /// </summary>
    public interface IModuleInitializationService
    {
        /// <summary>
        /// Is raised when the module is ready for initialization.
        /// </summary>
        event EventHandler<InitializationReadyEventArgs> ModuleInitializationReady;

        /// <summary>
        /// Is raised when all registered modules are loaded
        /// </summary>
        event EventHandler<EventArgs> InitializationReady;

        /// <summary>
        /// Is raised when a processing error occurred
        /// </summary>
        event EventHandler<InitializationErrorEventArgs> InitializationError;

        /// <summary>
        /// The container is passed in and forwarded to the stage callbacks.
        /// </summary>
        void Initialize(IFenterixContainer container);

        /// <summary>
        /// Each callback is optional, and a stage left null is simply not registered for the
        /// module. loadOrder may be null, and dependsOn lists module names that take part in
        /// ordering.
        /// </summary>
        void RegisterForStage(Type moduleType, string moduleName, int? loadOrder, bool isLegacy, IEnumerable<string> dependsOn, Action onMergeDictionaries = null, Action<IFenterixContainer> onPreInitialization = null, Action<IFenterixContainer> onInitialization = null, Action<IFenterixContainer> onPostInitialization = null, Action<IFenterixContainer> onStartUp = null, Action onShutdown = null);

        /// <summary>
        /// Registers the stages of a part that is no module of the catalog (e.g. a facade stub), named after its type,
        /// with no load order and no dependencies.
        /// </summary>
        void RegisterForStage(Type moduleType, Action onMergeDictionaries = null, Action<IFenterixContainer> onPreInitialization = null, Action<IFenterixContainer> onInitialization = null, Action<IFenterixContainer> onPostInitialization = null, Action<IFenterixContainer> onStartUp = null, Action onShutdown = null);

        /// <summary>
        /// This drops module registrations. It does not unload modules that have already been
        /// initialized.
        /// </summary>
        void ClearRegistrations();

        bool IsModuleLoaded(string moduleName);

        void Shutdown();
    }
}
