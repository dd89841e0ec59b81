namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using Owin;

    /// <summary>
    /// Container and Logger are exposed so module configuration can reach them. Configure takes the
    /// OWIN app builder for the server-side pipeline.
    /// </summary>
    public interface IFenterixBootstrapper
    {
        /// <summary>
        /// returns the container instance for usage in module configuration
        /// </summary>
        IFenterixContainer Container { get; }

        /// <summary>
        /// returns the logger instance for usage in module configuration
        /// </summary>
        ILogger Logger { get; }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        void Run();

        /// <summary>
        /// configures the FENTERIX Bootstrapper
        /// </summary>
        void Configure(IAppBuilder appBuilder);

        /// <summary>
        /// Shutdown is the counterpart to Run for ending the bootstrapper.
        /// </summary>
        void Shutdown();
    }
}
