namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for reading files describing database-connection-descriptors.
    /// </summary>
    public interface IDatabaseDescriptorReader
    {
        /// <summary>
        /// Creates a descriptor for accessing database content from a connection string and a connection driver.
        /// </summary>
        /// <param name="connectionString">Specifies the connection string of the database.</param>
        /// <param name="connectionDriver">Specifies the driver used for the connection.</param>
        /// <returns>Returns a <see cref="DatabaseDescriptor"/> that has been read.</returns>
        DatabaseDescriptor Read(string connectionString, string connectionDriver);

        /// <summary>
        /// Reads a file path and gets a descriptor for accessing database content. 
        /// </summary>
        /// <param name="filePath">Specifies the source file path.</param>
        /// <returns>Returns a <see cref="DatabaseDescriptor"/> that has been read.</returns>
        DatabaseDescriptor Read(string filePath);
    }
}
