namespace Evvovik.Sidexis.Business.Common.Contracts.Server
{
    /// <summary>
    /// Stops the whole server, not a single module.
    /// </summary>
    public interface IServerShutdownController
    {
        /// <summary>
        /// Shuts down complete server.
        /// </summary>
        void Shutdown();
    }
}
