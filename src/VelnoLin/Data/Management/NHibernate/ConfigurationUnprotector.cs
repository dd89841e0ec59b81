#nullable enable
using System;
using System.ComponentModel;
using NHibernate.Cfg;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Data.Management.NHibernate;

/// <summary>
/// Unprotects the given NHibernate Configuration.
/// </summary>
public class ConfigurationUnprotector : IConfigurationUnprotector
{
    /// <summary>
    /// This stays null until SetInstance is called, so Instance throws until then. Wrapping the
    /// factory in Lazy means the factory runs only on the first read of Instance, not when
    /// SetInstance is called.
    /// </summary>
    private static Lazy<IConfigurationUnprotector>? _instance;
    private readonly IDatabaseDescriptorProtector _databaseDescriptorProtector;
    private readonly IDatabaseDescriptorReader _databaseDescriptorReader;

    /// <summary>
    /// Gets the singleton instance of the ConfigurationUnprotector.
    /// </summary>
    public static IConfigurationUnprotector Instance => _instance?.Value ?? throw new InvalidOperationException("The current instance is not initialized.");

    /// <summary>
    /// Sets the singleton instance of the ConfigurationUnprotector with a factory method.
    /// Intended to overwrite the _instance for scenarios where ConfigurationUnprotector has other dependencies not registered at startup/in VelnoLin.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void SetInstance(Func<IConfigurationUnprotector> configurationUnprotectorFactory) => _instance = new Lazy<IConfigurationUnprotector>(configurationUnprotectorFactory);

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationUnprotector"/> class.
    /// </summary>
    /// <param name="databaseDescriptorReader">The servers.</param>
    /// <param name="databaseDescriptorProtector">The encrypted protector.</param>
    public ConfigurationUnprotector(IDatabaseDescriptorReader databaseDescriptorReader, IDatabaseDescriptorProtector databaseDescriptorProtector)
    {
        _databaseDescriptorReader = databaseDescriptorReader ?? throw new ArgumentNullException(nameof(databaseDescriptorReader));
        _databaseDescriptorProtector = databaseDescriptorProtector ?? throw new ArgumentNullException(nameof(databaseDescriptorProtector));
    }

    /// <inheritdoc />
    public Configuration Unprotect(Configuration? configuration)
    {
        if (configuration is null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        // Both properties are read from the configuration before it is changed. The stored
        // connection string is the protected form and is passed to the reader together with the
        // driver class.
        var connectionString = configuration.GetProperty("connection.connection_string");
        var connectionFormatter = configuration.GetProperty("connection.driver_class");
        // The reader receives the driver class along with the string, so it can interpret the
        // connection string in the format that matches that driver.
        var databaseDescriptor = _databaseDescriptorReader.Read(connectionString, connectionFormatter);
        var protectedDatabaseDescriptor = _databaseDescriptorProtector.Unprotect(databaseDescriptor);
        // Only the connection string is overwritten, and the same Configuration object is changed
        // in place and returned. Calling this twice on one configuration would feed an already
        // unprotected string back into Unprotect.
        configuration.SetProperty("connection.connection_string", protectedDatabaseDescriptor.BuildConnectionString());
        return configuration;
    }
}
