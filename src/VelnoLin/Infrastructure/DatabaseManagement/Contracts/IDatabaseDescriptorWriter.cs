namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for persisting a DatabaseDescriptor.
    /// </summary>
    public interface IDatabaseDescriptorWriter
    {
        /// <summary>
        /// Writes a <see cref="DatabaseDescriptor"/> to disk.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies the instance of <see cref="DatabaseDescriptor"/> that will be saved.</param>
        /// <param name="filePath">Specifies the destionation file path to which the <see cref="DatabaseDescriptor"/> will be saved.</param>
        void Write(DatabaseDescriptor databaseDescriptor, string filePath);
    }
}
