using System;
using System.Configuration;
using System.IO;
using System.Linq;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class DatabaseManagementTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenterix-dbm-" + Guid.NewGuid().ToString("N"));

        public DatabaseManagementTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        internal static string WriteHibernateConfig(string path, string driver, string dialect, string connectionString)
        {
            File.WriteAllText(path,
                "<hibernate-configuration xmlns=\"urn:nhibernate-configuration-2.2\"><session-factory>" +
                $"<property name=\"connection.driver_class\">{driver}</property>" +
                $"<property name=\"dialect\">{dialect}</property>" +
                $"<property name=\"connection.connection_string\">{connectionString}</property>" +
                "</session-factory></hibernate-configuration>");
            return path;
        }

        [Fact]
        public void TheHibernateConfigIsReadIntoADescriptorAndASqlServerDescriptorWrittenBack()
        {
            var config = WriteHibernateConfig(Path.Combine(_folder, "hibernate.cfg"), DatabaseDescriptorReaderWriter.SQLiteDriver,
                "NHibernate.Dialect.SQLiteDialect", "Data Source=/var/lib/fenterix/sidexis.db");
            var readerWriter = new DatabaseDescriptorReaderWriter();

            var sqlite = readerWriter.Read(config);
            Assert.Equal(DatabaseSystemName.SQLite, sqlite.DatabaseSystem);
            Assert.Equal("/var/lib/fenterix/sidexis.db", sqlite.Server);

            var sqlServer = new DatabaseDescriptor(DatabaseSystemName.SqlServer,
                "Data Source=db01\\PDATA_SQLEXPRESS,1433;Initial Catalog=SIDEXIS;User ID=sidexis;Password='pa;ss'");
            readerWriter.Write(sqlServer, config);

            var reread = readerWriter.Read(config);
            Assert.Equal(DatabaseSystemName.SqlServer, reread.DatabaseSystem);
            Assert.Equal(("db01\\PDATA_SQLEXPRESS,1433", "SIDEXIS", "sidexis", "pa;ss", false),
                (reread.Server, reread.Database, reread.User, reread.Password, reread.UseIntegratedSecurity));
            Assert.Contains("NHibernate.Dialect.MsSql2008Dialect", File.ReadAllText(config));
            Assert.Equal(DatabaseSystemName.SqlServer, HibernateManagement.RetrieveDatabaseDescriptor(config).DatabaseSystem);
        }

        [Fact]
        public void AnUnknownDriverOrAMissingPropertyIsAConfigurationError()
        {
            var readerWriter = new DatabaseDescriptorReaderWriter();
            var npgsql = WriteHibernateConfig(Path.Combine(_folder, "npgsql.cfg"), "NHibernate.Driver.NpgsqlDriver",
                "NHibernate.Dialect.PostgreSQL83Dialect", "Host=localhost");
            Assert.Throws<ConfigurationErrorsException>(() => readerWriter.Read(npgsql));

            var noDriver = Path.Combine(_folder, "nodriver.cfg");
            File.WriteAllText(noDriver, "<hibernate-configuration xmlns=\"urn:nhibernate-configuration-2.2\"><session-factory/></hibernate-configuration>");
            Assert.Throws<ConfigurationErrorsException>(() => readerWriter.Read(noDriver));

            // An invalid descriptor leaves the file untouched.
            var sqlite = WriteHibernateConfig(Path.Combine(_folder, "keep.cfg"), DatabaseDescriptorReaderWriter.SQLiteDriver,
                "NHibernate.Dialect.SQLiteDialect", "Data Source=a.db");
            var before = File.ReadAllText(sqlite);
            var userless = new DatabaseDescriptor { DatabaseSystem = DatabaseSystemName.SqlServer, Server = "db01", Database = "SIDEXIS" };
            Assert.ThrowsAny<Exception>(() => readerWriter.Write(userless, sqlite));
            Assert.Equal(before, File.ReadAllText(sqlite));
        }

        [Fact]
        public void TheAssertRulesDependOnTheDatabaseSystem()
        {
            var sqlite = new SQLiteDatabaseDescriptorBuilder().WithDataSource("a.db").Build();
            sqlite.Assert(DatabaseSystemName.SQLite);
            Assert.Throws<InvalidOperationException>(() => sqlite.Assert(DatabaseSystemName.SqlServer));
            Assert.ThrowsAny<Exception>(() => new SQLiteDatabaseDescriptorBuilder().Build());

            var integrated = new DatabaseDescriptor(DatabaseSystemName.SqlServer, "Data Source=db01;Initial Catalog=master;Integrated Security=true");
            integrated.Assert();
            Assert.True(integrated.IsMaster());
            Assert.DoesNotContain("Password", integrated.BuildConnectionString(), StringComparison.OrdinalIgnoreCase);
            var withoutPassword = new DatabaseDescriptor(integrated) { UseIntegratedSecurity = false, User = "sa" };
            Assert.ThrowsAny<Exception>(() => withoutPassword.Assert());

            Assert.Throws<InvalidOperationException>(() => new DatabaseDescriptor(DatabaseSystemName.SqlServerCe, "Data Source=a.sdf").Assert());
        }

        [Fact]
        public void ADataSourceWithoutAnInstanceKeepsItsServerWhenTheBuilderAddsOne()
        {
            var descriptor = new SqlServerDatabaseDescriptorBuilder().WithDataSource("db01,1433").WithServerInstanceName("SQLEXPRESS")
                .WithMasterDatabaseName().WithUseIntegratedSecurity(true).Build();

            Assert.Equal("db01\\SQLEXPRESS,1433", descriptor.Server);
        }

        [Fact]
        public void TheProtectorEncryptsOnlyPlainSqlServerPasswordsAndKeepsTheGivenDescriptor()
        {
            var protector = new DatabaseDescriptorProtector(new DataEncryptor(TestCertificates.DataEncryption()));
            var plain = new DatabaseDescriptor(DatabaseSystemName.SqlServer, "Data Source=db01;Initial Catalog=SIDEXIS;User ID=sidexis;Password=S3cret!");

            var stored = protector.Protect(plain);
            Assert.Equal("S3cret!", plain.Password);
            Assert.True(stored.Password.Length >= 1024);
            Assert.DoesNotContain("S3cret!", stored.ToString());
            Assert.DoesNotContain("S3cret!", stored.ToLogMessage());

            Assert.Equal("S3cret!", protector.Unprotect(stored).Password);
            // A typed (short) password in a new configuration file counts as plain text.
            Assert.Same(plain, protector.Unprotect(plain));
            var integrated = new DatabaseDescriptor(DatabaseSystemName.SqlServer, "Data Source=db01;Initial Catalog=SIDEXIS;Integrated Security=true");
            Assert.Same(integrated, protector.Protect(integrated));
            // SQLite has no password: it passes through unprotecting as such.
            var sqlite = new SQLiteDatabaseDescriptorBuilder().WithDataSource("a.db").Build();
            Assert.Null(protector.Unprotect(sqlite).Password);
        }

        [Fact]
        public void TheProvisioningConfigurationIsKeptInTheSqliteConfigurationTable()
        {
            var descriptor = new SQLiteDatabaseDescriptorBuilder().WithDataSource(Path.Combine(_folder, "config.db")).Build();
            new CompactDatabaseManagement().CreateDatabase(descriptor, "SIDEXIS", out var scriptError);
            Assert.True(scriptError == string.Empty, scriptError);
            var repository = new ProvisioningConfigurationRepository(descriptor);

            Assert.False(repository.MigrationAlreadyStartedAndPending());
            repository.SaveCurrentDatabaseVersion(new Version(4, 3, 1));
            repository.SaveMigrationStatus(MigrationStatus.RequiredButNotStarted);
            repository.SaveMigrationStatus(MigrationStatus.Started);

            var items = repository.LoadProvisioningConfigurationItems().ToDictionary(i => i.Key, i => i.Value);
            Assert.Equal("4.3", items["currentversion"]);
            Assert.Equal(2, items.Count);
            Assert.True(repository.MigrationAlreadyStartedAndPending());
        }

        [Fact]
        public void ScriptAndConfigurationErrorsAreReportedNotThrown()
        {
            var descriptor = new SQLiteDatabaseDescriptorBuilder().WithDataSource(Path.Combine(_folder, "empty.db")).Build();
            var management = new CompactDatabaseManagement();

            management.ExecuteScript(descriptor, "CREATE TABLE A (X INTEGER)--#NEXTSTATEMENT#INSERT INTO Missing VALUES (1)", out var error);
            Assert.Contains("Missing", error);
            management.ExecuteScript(descriptor, "INSERT INTO A VALUES (1)", out error);
            Assert.Equal(string.Empty, error);

            var sqlServer = new DatabaseDescriptor(DatabaseSystemName.SqlServer, "Data Source=db01;Initial Catalog=x;Integrated Security=true");
            management.ExecuteScript(sqlServer, "SELECT 1", out error);
            Assert.NotEmpty(error);

            // No Configuration table: loading fails with a provisioning error.
            Assert.Throws<ProvisioningException>(() => new ProvisioningConfigurationRepository(descriptor).LoadProvisioningConfigurationItems());
        }

        [Fact]
        public void CredentialsSplitTheDomainAndGiveAReadOnlySecurePassword()
        {
            Assert.True(UserCredentialsExtensions.TrySplitDomainFromUsername("CLINIC\\sidexis", out var domain, out var user));
            Assert.Equal(("CLINIC", "sidexis"), (domain, user));
            Assert.False(UserCredentialsExtensions.TrySplitDomainFromUsername("A\\B\\c", out domain, out user));
            Assert.Equal((null, "A\\B\\c"), (domain, user));

            var credentials = new UserCredentials("CLINIC\\sidexis", "S3cret!");
            var secure = credentials.GetSecurePasswordString();
            Assert.Equal(7, secure.Length);
            Assert.True(secure.IsReadOnly());
            Assert.DoesNotContain("S3cret!", credentials.ToString());
            Assert.ThrowsAny<Exception>(() => new UserCredentials("sidexis", null).GetSecurePasswordString());
        }
    }
}
