using System.Data.SQLite;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// SQLite database descriptor builder helper.
    /// </summary>
    public class SQLiteDatabaseDescriptorBuilder
    {
        private string _dataSource;

        /// <summary>
        /// Creates and returns a new instance of <see cref="DatabaseDescriptor"/>.
        /// </summary>
        public DatabaseDescriptor Build()
        {
            var descriptor = new DatabaseDescriptor();

            descriptor.DatabaseSystem = DatabaseSystemName.SQLite;
            // For SQLite the data source, usually the database file path, is kept in Server.
            descriptor.Server =_dataSource;

            // Assert runs on every Build, so a missing data source fails here rather than when the
            // descriptor is used.
            descriptor.Assert();

            return descriptor;
        }

        /// <summary>
        /// Populates the descriptor by the specified connection string.
        /// (SQLite version.)
        /// </summary>
        /// <param name="connectionString">The ADO.Net connection string.</param>
        public SQLiteDatabaseDescriptorBuilder PopulateByConnectionString(string connectionString)
        {
            // Throws on a malformed connection string; a string with no data source leaves
            // _dataSource null and Build then asserts.
            var builder = new SQLiteConnectionStringBuilder(connectionString);
            
            _dataSource = builder.DataSource;

            return this;
        }

        /// <summary>
        /// Gives the user the ability to confuigre the directly the builder.
        /// (SQLite version.)
        /// </summary>
        /// <param name="dataSource">The data source</param>
        public SQLiteDatabaseDescriptorBuilder WithDataSource(string dataSource)
        {            
            // Last call wins: this overrides any data source set by PopulateByConnectionString,
            // and the reverse holds as well.
            _dataSource = dataSource;
            return this;
        }

    }
}
