namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// Describes the registry paths of the values of a SQL Server datasource.
    /// </summary>
    public class SqlServerDatasourceRegistryDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerDatasourceRegistryDescriptor"/> class.
        /// </summary>
        public SqlServerDatasourceRegistryDescriptor(DatasourceRegistryDescriptor descriptor)
        {
            // Each value path is the data source key plus a backslash and the value name, e.g. a
            // key ending in "MyDsn" gives "...\MyDsn\Server".
            DescriptionValue = descriptor.DataSourceKey + @"\Description";
            DriverValue = descriptor.DataSourceKey + @"\Driver";
            ServerValue = descriptor.DataSourceKey + @"\Server";
            DatabaseValue = descriptor.DataSourceKey + @"\Database";
        }

        /// <summary>
        /// Path to the 'Description' value.
        /// </summary>
        public string DescriptionValue { get; private set; }

        /// <summary>
        /// Path to the 'Driver' value.
        /// </summary>
        public string DriverValue { get; private set; }

        /// <summary>
        /// Path to the 'Server' value.
        /// </summary>
        public string ServerValue { get; private set; }

        /// <summary>
        /// Path to the 'Database' value.
        /// </summary>
        public string DatabaseValue { get; private set; }
    }
}
