using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies;
using VelnoLin.Data.Services;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using ProvisioningJobRepository = VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob.ProvisioningJobRepository;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// In the data layer's collection, since the provisioning service reads the hibernate.cfg beside the program, which
    /// the Standalone container's test writes too.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ProvisioningTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenterix-prov-" + Guid.NewGuid().ToString("N"));
        private Action _restoreHibernateConfig = () => { };

        public ProvisioningTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            _restoreHibernateConfig();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private DatabaseDescriptor CreateConfigurationDatabase(string name)
        {
            var descriptor = new SQLiteDatabaseDescriptorBuilder().WithDataSource(Path.Combine(_folder, name)).Build();
            new CompactDatabaseManagement().CreateDatabase(descriptor, "SIDEXIS", out var scriptError);
            Assert.True(scriptError == string.Empty, scriptError);
            return descriptor;
        }

        [Fact]
        public void TheEnvironmentIsSavedAndLoadedThroughTheConfigurationTable()
        {
            var repository = new EnvironmentRepository(CreateConfigurationDatabase("environment.db"));

            repository.Save(new EnvironmentItem
            {
                DatabaseVersion = "4.3.1",
                ProvisioningStatus = (int)ProvisioningStatus.SuccessfullyDone,
                MigrationStatus = (int)MigrationStatus.DoneWithErrors
            }, out var saveError);
            Assert.Equal(string.Empty, saveError);

            var loaded = repository.TryLoad(out var loadError);
            Assert.Equal(string.Empty, loadError);
            // The version is kept with two components.
            Assert.Equal("4.3", loaded.DatabaseVersion);
            Assert.Equal((int)ProvisioningStatus.SuccessfullyDone, loaded.ProvisioningStatus);
            Assert.Equal((int)MigrationStatus.DoneWithErrors, loaded.MigrationStatus);

            // An item without a database version is refused before anything is written.
            repository.Save(new EnvironmentItem { ProvisioningStatus = 1 }, out saveError);
            Assert.NotEmpty(saveError);
            Assert.Equal("4.3", repository.TryLoad(out loadError).DatabaseVersion);
        }

        /// <summary>
        /// The configuration files' migration as the server's provisioning joins it: the rules stand as XSLT files in the
        /// rule folder, and a file runs those newer than the version it carries, in order; its own version's rule ran already.
        /// </summary>
        [Fact]
        public async Task AConfigurationFileRunsOnlyTheMigrationRulesNewerThanItsVersion()
        {
            var logger = LoggerService.GetInstance().GetLogger(typeof(ProvisioningTests));
            foreach (var version in new[] { "4.2.0", "4.3.0" })
            {
                File.WriteAllText(Path.Combine(_folder, version + ".xslt"), $@"<!-- RequiredVersion=""{version}"" -->
<!-- ApplyToConfigFile=""app.config"" -->
<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">
  <xsl:template match=""@*|node()""><xsl:copy><xsl:apply-templates select=""@*|node()""/></xsl:copy></xsl:template>
  <xsl:template match=""/configuration""><xsl:copy><xsl:apply-templates select=""@*|node()""/><rule version=""{version}""/></xsl:copy></xsl:template>
</xsl:stylesheet>");
            }
            var engine = await new ConfigFileMigrationEngine(logger, new Version(4, 3, 0)).ConfigureEngineAsync(_folder,
                new ConfigFileMigrationRuleRepository(logger, new ConfigFileMigrationParameter[0], new Version(4, 3, 0)), CancellationToken.None);
            var file = new ConfigFileProxyFactory(logger).CreateConfigFileProxy(new ConfigFileDescriptor(_folder, "", "app.config", new Version(4, 0, 0), true),
                "<!-- S4Version=\"4.2.0\" -->\n<configuration><rule version=\"4.2.0\"/></configuration>");

            var migrated = engine.ExecuteConfigFileMigrationFor(file);
            Assert.Equal(new Version(4, 3, 0), migrated.ConfigFileMetadata.CurrentS4Version);
            Assert.Equal(new[] { "4.2.0", "4.3.0" }, XDocument.Parse(migrated.Content).Root.Elements("rule").Select(rule => (string)rule.Attribute("version")));
        }

        [Fact]
        public void ServerJobsAreLoadedForTheSchemaVersionStoredInTheConfiguration()
        {
            var descriptor = CreateConfigurationDatabase("jobs.db");

            // Without a stored current version nothing is loaded.
            Assert.Null(ProvisioningJobRepository.TryLoadServerItems(descriptor, out var errorMessage));
            Assert.Contains("CurrentDatabaseVersion item was not found", errorMessage);

            // With it, the provider of that schema version reads the job table: no jobs yet, and no error.
            new ProvisioningConfigurationRepository(descriptor).SaveCurrentDatabaseVersion(new Version(4, 3));
            Assert.Null(ProvisioningJobRepository.TryLoadServerItems(descriptor, out errorMessage));
            Assert.True(errorMessage == string.Empty, errorMessage);
        }

        /// <summary>
        /// The provisioning service as the Standalone role registers it, on the hibernate.cfg beside the program that
        /// names a new SQLite database: with the environment record alone the station is refused with the server wizard's
        /// hint; once the server's and this station's jobs are stored as the README has a user store them (sqlite3's SQL),
        /// it is valid, and a job's state saved through the service is read back.
        /// </summary>
        [Fact]
        public void TheServiceVerifiesTheStationOnSqliteOnceTheWizardsRecordsAreStored()
        {
            var database = Path.Combine(_folder, "Fenterix.db");
            CreateConfigurationDatabase("Fenterix.db");
            // What stood beside the program before is put back when the test ends.
            var hibernateConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hibernate.cfg");
            var previous = File.Exists(hibernateConfig) ? File.ReadAllText(hibernateConfig) : null;
            _restoreHibernateConfig = () => { if (previous == null) File.Delete(hibernateConfig); else File.WriteAllText(hibernateConfig, previous); };
            DatabaseManagementTests.WriteHibernateConfig(hibernateConfig,
                DatabaseDescriptorReaderWriter.SQLiteDriver, "NHibernate.Dialect.SQLiteDialect", "Data Source=" + database);
            var (package, version) = (SidexisProductInformation.Sidexis4PackageId, SidexisProductInformation.Sidexis420.VersionId);
            var service = new ProvisioningService();
            var request = new EnvironmentVerificationRequest(package, version, "1.0.0.0", Environment.MachineName, false);

            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                void Run(string sql)
                {
                    using (var command = new SQLiteCommand(sql, connection))
                    {
                        foreach (var (name, value) in new[] { ("@package", package), ("@version", version), ("@server", Guid.NewGuid()), ("@client", Guid.NewGuid()) })
                        {
                            command.Parameters.AddWithValue(name, value.ToString());
                        }
                        command.ExecuteNonQuery();
                    }
                }

                Run("INSERT INTO Configuration (ConfigGroupKey, ConfigKey, ConfigValue) VALUES (0, 'currentversion', '1.0.0.0'), (0, 'migrationstatus', '4'), (0, 'provisioningstatus', '4')");
                var refused = service.Verify(request);
                Assert.False(refused.Result);
                Assert.Contains("Complete the Server Provisioning Wizard first", string.Join(" ", refused.Hints.Select(hint => hint.Message)));

                Run("INSERT INTO ProvisioningJob (Id, PackageId, VersionId, StartedAt, IsContinuation, JobType, TargetType, Target, JobStatus, " +
                    "PdataPath, DbSqlServerIsIntegratedSecurityAvailable, SecuredDataServicesPort, HighSecuredAppServicesPort, RabbitMqServicePort, " +
                    "GlobalConfigurationMigrationStatus, PluginConfigurationMigrationStatus, StationConfigurationMigrationStatus) VALUES " +
                    "(@server, @package, @version, datetime('now'), 0, 0, 0, 'server', 4, 'PDATA', 0, 42930, 42931, 0, 0, 0, 0), " +
                    "(@client, @package, @version, datetime('now'), 0, 0, 1, 'localhost', 4, NULL, 0, 42930, 42931, 0, 0, 0, 0)");
            }

            var valid = service.Verify(request);
            Assert.True(valid.Result, string.Join(" ", valid.Hints.Select(hint => hint.Message)));
            var station = new GetClientProvisioningJobRequest(package, version, Environment.MachineName);
            var job = service.GetClientInitialJob(station).Result;
            job.JobStatus = JobStatus.Started;
            Assert.True(service.SaveProvisioningJobDescriptor(new SaveProvisioningJobRequest(job, package, version)).Succeeded);
            Assert.Equal(JobStatus.Started, service.GetClientInitialJob(station).Result.JobStatus);
        }
    }
}
