/*
 * Picks the configuration data provider for a database system. It maps each supported
 * DatabaseSystemName to a new provider instance, and a fresh instance is created on every call.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.Configuration;

using System;
using Contracts;

/// <summary>
/// Represents configuration data provider factory for class libraries.
/// </summary>
internal abstract class ConfigurationDataProviderFactory
{
    /// <summary>
    /// Creates configuration data provider for the specified database system.
    /// </summary>
    /// <param name="databaseSystemName">The name of the database system.</param>
    /// <returns>Configuration data provider.</returns>
    /// <exception cref="InvalidOperationException"><paramref name="databaseSystemName"/> is unexpected.</exception>
    public static IConfigurationDataProvider Create(DatabaseSystemName databaseSystemName)
    {
        switch (databaseSystemName)
        {
            case DatabaseSystemName.SQLite:
                return new SqlLiteConfigurationDataProvider();
            case DatabaseSystemName.SqlServer:
                return new SqlServerConfigurationDataProvider();
            // Any other value, including an undefined number cast to the enum, ends here with an
            // exception and no provider is created.
            default:
                throw new InvalidOperationException($"Unexpected database system name: '{databaseSystemName}'.");
        }
    }
}
