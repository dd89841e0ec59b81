namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    using System;
    using Container.Contracts;

    /// <summary>
    /// A module's lifecycle runs Initialize, then the pre-initialization, initialization and
    /// post-initialization hooks, then start-up. Each hook receives the container.
    /// </summary>
    public interface IFenterixModule
    {
        /// <summary>
        /// A reference to the Resource Dictionary (xaml) which must be loaded into the application resources
        /// </summary>
        /// <value>
        /// A <see cref="Uri"/> instance containing the resource dictionary which must be loaded.
        /// </value>
        Uri ModuleResourceDictionaryUri { get; }

        /// <summary>
        /// The module info is supplied together with the container before any stage hook runs.
        /// </summary>
        void Initialize(FenterixModuleInfo moduleInfo, IFenterixContainer container);

        void OnPreInitialization(IFenterixContainer container);

        void OnInitialization(IFenterixContainer container);

        void OnPostInitialization(IFenterixContainer container);

        void OnStartUp(IFenterixContainer container);
    }
}
