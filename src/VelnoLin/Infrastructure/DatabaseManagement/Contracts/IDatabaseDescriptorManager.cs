namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines options for managing database descriptors.
    /// </summary>
    public interface IDatabaseDescriptorManager
    {
        /// <summary>
        /// Gets an instance of the <see cref="IHibernateConfigurationLocator"/>.
        /// </summary>
        IHibernateConfigurationLocator ConfigurationLocator { get; }

        /// <summary>
        /// Gets an instance of <see cref="DatabaseDescriptor"/> from a file path specification.
        /// </summary>
        DatabaseDescriptor GetFromConfig(string filePath);

        /// <summary>
        /// Writes a <see cref="DatabaseDescriptor"/> to disk.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies the instance of <see cref="DatabaseDescriptor"/> that will be saved.</param>
        /// <param name="filePath">Specifies the destionation file path to which the <see cref="DatabaseDescriptor"/> will be saved.</param>
        void SaveToConfig(DatabaseDescriptor databaseDescriptor, string filePath);
    }
}
