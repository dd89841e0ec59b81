namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines an interface for locating a configuration file within the local file structure.
    /// </summary>
    public interface IHibernateConfigurationLocator
    {
        /// <summary>
        /// Gets the path to a certain configuration file.
        /// </summary>
        /// <param name="configurationFileName">Specifies the name of the configuration file which file path should be evaluated.</param>
        /// <param name="baseDirectory">Specifies an optional base directory from which search of the file path will be started. Omit this value if you can use the 
        /// base directory of the current application directory.</param>
        /// <returns>Returns the full name for the hibernate configuration file.</returns>
        string GetConfigFilePath(string configurationFileName, string baseDirectory = null);
    }
}
