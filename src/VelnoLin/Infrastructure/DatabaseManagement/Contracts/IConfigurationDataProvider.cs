using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for executing database actions for generic configuration data.
    /// </summary>
    public interface IConfigurationDataProvider
    {
        /// <summary>
        /// Retrieves a range of <see cref="ConfigurationItem"/> values from the database with a certain grou identifier.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="groupKey">Specifies the configuration group identifier for retrieving a <see cref="ConfigurationItem"/> range.</param>
        /// <param name="errorMessage">Returns an error message if any error occures.</param>
        /// <returns>Returns a range of <see cref="ConfigurationItem"/> values.</returns>
        IEnumerable<ConfigurationItem> RetrieveConfigurationGroup(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, out string errorMessage);

        /// <summary>
        /// Retrieves a <see cref="ConfigurationItem"/> from the database identified by a configuration group identifier and a configuration item id.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="groupKey">Specifies the identifier for the configuration group referenced by the selected configuration item.</param>
        /// <param name="itemId">Specifies the identifier for the configuration item that could not be retrieved.</param>
        /// <param name="itemNotFound">Returns true if no configuration item has been retrieved otherwise false.</param>
        /// <param name="errorMessage">Returns an error message if any error occures.</param>
        /// <returns>Returns a <see cref="ConfigurationItem"/> if it has been retrieved.</returns>
        ConfigurationItem RetrieveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationGroupKey groupKey, string itemId, out bool itemNotFound, out string errorMessage);

        /// <summary>
        /// Saves a <see cref="ConfigurationItem"/> into the databse.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="item">Specifies an instance of <see cref="ConfigurationItem"/> that will be created or updated.</param>
        /// <param name="errorMessage">Returns an error message if any error occures.</param>
        void SaveConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage);

        /// <summary>
        /// Deletes a <see cref="ConfigurationItem"/> value from the database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="item">Specifies an instance of <see cref="ConfigurationItem"/> that will be deleted.</param>
        /// <param name="errorMessage">Returns an error message if any error occures.</param>
        void DeleteConfigurationItem(DatabaseDescriptor databaseDescriptor, ConfigurationItem item, out string errorMessage);
    }
}
