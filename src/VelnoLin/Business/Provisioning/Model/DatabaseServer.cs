/*
 * Models a SQL Server instance to provision: its address parts (server, instance, port), keyed
 * collections of databases and logins, and seed admin credentials. Configure fills the model from
 * settings, and Assert then checks both collections. UpdateFromFullInstanceName goes the other way
 * and splits a typed address into the parts. The descriptor methods combine the composed data
 * source with a database and login looked up by key. The seed variant prefers integrated security
 * and falls back to the stored seed credentials.
 */
using System;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Model
{
    public class DatabaseServer : IConfigurable<DatabaseServerSettings>
    {
        #region Constructor(s)

        public DatabaseServer()
        {
            // The server type is get-only and fixed here, so every instance describes SQL Server.
            DatabaseSystemName = DatabaseSystemName.SqlServer;
            Databases = new ConfigurableCollection<Database, DatabaseSettings>();
            DatabaseLogins = new ConfigurableCollection<DatabaseLogin, DatabaseLoginSettings>();
            // Get-only, so this one descriptor object is what GetSeedMasterDatabaseDescriptor
            // reads for its user name and password.
            SeedAdminCredentials = new DatabaseCredentialDescriptor();
        }

        #endregion

        #region Properties

        public DatabaseSystemName DatabaseSystemName { get; }

        public string ServerName { get; set; }
        public string InstanceName { get; set; }
        public int? Port { get; set; }
        /// <summary>
        /// Recomputed on every read from the three parts, so it always reflects the latest
        /// Configure or UpdateFromFullInstanceName call.
        /// </summary>
        public string InstanceFullName =>
            SqlServerDataSourceGenerator.GenerateDataSource(ServerName, InstanceName, Port);
        public ConfigurableCollection<Database, DatabaseSettings> Databases { get; set; }
        public ConfigurableCollection<DatabaseLogin, DatabaseLoginSettings> DatabaseLogins { get; set; }
        public bool IsIntegratedSecurityAvailable { get; set; }
        public DatabaseCredentialDescriptor SeedAdminCredentials { get; }

        #endregion

        public void Configure(DatabaseServerSettings settings)
        {
            Assertion.NotNull(settings, () => settings);

            ServerName = settings.ServerName;
            InstanceName = settings.InstanceName;

            // A missing port in settings keeps the current Port. ServerName and InstanceName, by
            // contrast, are overwritten even when the settings hold null.
            if (settings.Port.HasValue)
            {
                Port = settings.Port.Value;
            }

            // Null setting lists keep the current collections, which start as the empty ones from
            // the constructor.
            if (settings.DatabaseSettings != null)
            {
                Databases = new ConfigurableCollection<Database, DatabaseSettings>(settings.DatabaseSettings);
            }

            if (settings.DatabaseLoginSettings != null)
            {
                DatabaseLogins = new ConfigurableCollection<DatabaseLogin, DatabaseLoginSettings>(settings.DatabaseLoginSettings);
            }
        }

        public void Assert()
        {
            // The collection setters are public, so either collection may have been set to null
            // after construction.
            Assertion.NotNull(Databases, () => Databases);
            Assertion.NotNull(DatabaseLogins, () => DatabaseLogins);

            Databases.Assert();
            DatabaseLogins.Assert();
        }

        public UpdateFromFullInstanceNameReturnCode UpdateFromFullInstanceName(string fullInstanceName)
        {
            // Blank input clears the server and instance names but leaves Port unchanged.
            if (string.IsNullOrWhiteSpace(fullInstanceName))
            {
                ServerName = string.Empty;
                InstanceName = string.Empty;

                return UpdateFromFullInstanceNameReturnCode.OK;
            }
            
            // The comma separates the host part from the port: " db01\SQLEXPRESS,1433 " gives
            // "db01\SQLEXPRESS" and "1433".
            var splitServerNameFromInstanceNameParts = fullInstanceName.Trim().Split(new[] { ',' });
            
            if (splitServerNameFromInstanceNameParts.Length > 2)
            {
                return UpdateFromFullInstanceNameReturnCode.InvalidNumberOfPortSeparators;
            }

            if (splitServerNameFromInstanceNameParts.Length == 2)
            {
                // int.TryParse with default styles allows surrounding spaces and a sign, so "db01,
                // 1433" parses to 1433.
                if (int.TryParse(splitServerNameFromInstanceNameParts[1], out var port))
                {
                    Port = port;
                }
                else
                {
                    return UpdateFromFullInstanceNameReturnCode.InvalidFormatOfPort;
                }
            }
            else
            {
                Port = null;
            }

            // Port has already been assigned at this point. A failure on the instance separator
            // below returns with the new Port and the old names.
            var splitServerName = splitServerNameFromInstanceNameParts[0].Trim().Split(new[] {'\\'});
            
            if (splitServerName.Length > 2)
            {
                return UpdateFromFullInstanceNameReturnCode.InvalidNumberOfInstanceSeparators;
            }

            // The backslash separates the host from a named instance: "db01\SQLEXPRESS" sets
            // ServerName "db01" and InstanceName "SQLEXPRESS".
            if (splitServerName.Length == 2)
            {
                ServerName = splitServerName[0].Trim();
                InstanceName = splitServerName[1].Trim();
            }
            else
            {
                ServerName = splitServerName[0].Trim();
                // With no backslash the address names a default instance, stored as an empty
                // InstanceName.
                InstanceName = string.Empty;
            }

            return UpdateFromFullInstanceNameReturnCode.OK;
        }

        public DatabaseDescriptor GetDatabaseDescriptor(string databaseKey, string loginKey)
        {
            // Both lookups go by key through ConfigurableCollection.Get, which also decides what
            // happens when a key is absent.
            var database = Databases.Get(databaseKey);
            var login = DatabaseLogins.Get(loginKey);

            return new SqlServerDatabaseDescriptorBuilder()
                .WithDataSource(InstanceFullName)
                .WithDatabaseName(database.Name)
                .WithUserName(login.Name)
                .WithPassword(login.Password)
                .Build();
        }

        public DatabaseDescriptor GetMasterDatabaseDescriptor(string loginKey)
        {
            var login = DatabaseLogins.Get(loginKey);

            return new SqlServerDatabaseDescriptorBuilder()
                .WithDataSource(InstanceFullName)
                .WithMasterDatabaseName()
                .WithUserName(login.Name)
                .WithPassword(login.Password)
                .Build();
        }

        public DatabaseDescriptor GetMasterDatabaseDescriptorWithIntegratedSecurity()
        {
            return new SqlServerDatabaseDescriptorBuilder()
                .WithDataSource(InstanceFullName)
                .WithMasterDatabaseName()
                .WithUseIntegratedSecurity(true)
                .Build();
        }

        public DatabaseDescriptor GetSeedMasterDatabaseDescriptor()
        {
            // Integrated security takes precedence, so any seed user name is ignored whenever it
            // is available.
            if (IsIntegratedSecurityAvailable)
            {
                return new SqlServerDatabaseDescriptorBuilder()
                    .WithDataSource(InstanceFullName)
                    .WithMasterDatabaseName()
                    .WithUseIntegratedSecurity(true)
                    .Build();
            }

            // An empty or null seed user name counts as no credentials. The password is not
            // checked.
            if (!string.IsNullOrEmpty(SeedAdminCredentials.UserName))
            {
                return new SqlServerDatabaseDescriptorBuilder()
                    .WithDataSource(InstanceFullName)
                    .WithMasterDatabaseName()
                    .WithUserName(SeedAdminCredentials.UserName)
                    .WithPassword(SeedAdminCredentials.Password)
                    .Build();
            }

            // Reached only when integrated security is off and no seed user name is set.
            throw new InvalidOperationException("Seed credentials are missing and integrated security is not available.");
        }
    }
}
