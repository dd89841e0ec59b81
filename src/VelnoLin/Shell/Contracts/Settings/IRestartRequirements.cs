namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Provides information about necessary restarts of system parts.
    /// </summary>
    public interface IRestartRequirements
    {
        /// <summary>
        /// Client must restart the core and UI.
        /// </summary>
        bool IsServerRestartRequired { get; set; }

        /// <summary>
        /// Restart flag for that server, kept separate from the general server restart.
        /// </summary>
        bool IsSidexisLinkServerRestartRequired { get; set; }

        /// <summary>
        /// All clients including the relay server need restart.
        /// </summary>
        bool IsRestartOfAllClientsRequired { get; set; }
    }
}
