namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for executing database actions for the Legacy data core and the seed databases.
    /// </summary>
    public interface ILegacyDataProvider
    {
        /// <summary>
        /// Retrieves the master station name from the database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <returns>Returns the master station name as string.</returns>
        string GetMasterStation(DatabaseDescriptor databaseDescriptor);

        /// <summary>
        /// Retrieves the master data path from the database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <returns>Returns the master data path as string.</returns>
        string GetMasterDataPath(DatabaseDescriptor databaseDescriptor);

        /// <summary>
        /// Updates the master data path in the database.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="masterDataPath">Specifies the master data path.</param>
        void UpdateMasterDataPath(DatabaseDescriptor databaseDescriptor, string masterDataPath);

        /// <summary>
        /// Inserts or updates a master station (without data paths).
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="stationName">Specifies the name of the station that will be inserted or updated.</param>
        /// <param name="masterDataPath">Specifies the master data path.</param>
        /// <param name="dataPath">Secifies the collection data path.</param>
        void InsertOrUpdateMasterStation(DatabaseDescriptor databaseDescriptor, string stationName, string masterDataPath, string dataPath);

        /// <summary>
        /// Inserts or updates a client station (without data paths).
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database path for processing.</param>
        /// <param name="stationName">Specifies the name of the station that will be inserted or updated.</param>
        /// <param name="dataPath">Secifies the collection data path.</param>
        void InsertOrUpdateClientStation(DatabaseDescriptor databaseDescriptor, string stationName, string dataPath);
    }
}
