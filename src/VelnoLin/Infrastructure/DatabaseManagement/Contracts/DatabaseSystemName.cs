namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines the type of the data source.
    /// </summary>
    public enum DatabaseSystemName
    {
        /// <summary>
        /// Specifies the database as SQL server.
        /// </summary>
        SqlServer,
        /// <summary>
        /// Specifies the database as SQLite.
        /// </summary>
        SQLite,
        /// <summary>
        /// Specifies the database as SQL Server Compact.
        /// </summary>
        SqlServerCe
    }
}
