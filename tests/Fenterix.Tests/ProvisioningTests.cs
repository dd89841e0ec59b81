using System;
using System.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using ProvisioningJobRepository = VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob.ProvisioningJobRepository;
using VelnoLin.Services.ProvisioningService.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class ProvisioningTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenterix-prov-" + Guid.NewGuid().ToString("N"));

        public ProvisioningTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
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
    }
}
