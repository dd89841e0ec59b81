namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using Owin;

    /// <summary>
    /// this interface is used for configuration of custom bootstrappers
    /// </summary>
    public interface IFenterixServerBootstrapperConfiguration
    {
        /// <summary>
        /// Configures the bootstrapper to offer the web application.
        /// </summary>
        void Configure(IAppBuilder appBuilder, IFenterixContainer container);
    }
}
