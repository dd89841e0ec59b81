using System.Configuration;
using System.Linq;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration
{
    /// <summary>
    /// The "testEnvironment" section of the global TestEnvironment.config and of a test module's configuration file:
    /// the module, and the database and file servers that its tests use.
    /// </summary>
    internal class TestEnvironmentSection : ConfigurationSection
    {
        [ConfigurationProperty("testModule", IsRequired = false)]
        public TestModuleElement TestModule => (TestModuleElement)this["testModule"];

        [ConfigurationProperty("databaseServers", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(DatabaseServerCollection))]
        public DatabaseServerCollection DatabaseServers => (DatabaseServerCollection)this["databaseServers"];

        [ConfigurationProperty("fileServers", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(FileServerCollection))]
        public FileServerCollection FileServers => (FileServerCollection)this["fileServers"];

        /// <summary>
        /// Whether a database server with the same settings key is defined in this section.
        /// </summary>
        public bool ContainsDatabaseServer(SqlServerElement databaseServer) =>
            DatabaseServers.Any(element => DatabaseSettingsKey.Create(element).Equals(DatabaseSettingsKey.Create(databaseServer)));

        /// <summary>
        /// Whether a file server with the same settings key is defined in this section.
        /// </summary>
        public bool ContainsFileServer(FileServerElement fileServer) =>
            FileServers.Any(element => FileServerSettingsKey.Create(element).GetConfigurationKey() == FileServerSettingsKey.Create(fileServer).GetConfigurationKey());

        /// <summary>
        /// The sections are merged in memory; they are never written back.
        /// </summary>
        public override bool IsReadOnly() => false;
    }

    /// <summary>
    /// The test module whose tests run: its name names its log folder.
    /// </summary>
    internal class TestModuleElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name => (string)this["name"];
    }
}
