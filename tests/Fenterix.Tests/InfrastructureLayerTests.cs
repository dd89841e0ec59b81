using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Practices.Unity;
using ProtoBuf.Meta;
using VelnoLin.Common.Protobuf;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Data.UserManagement.WebApi;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Host;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf;
using ProvisioningJobRepository = VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob.ProvisioningJobRepository;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The database management of VelnoLin.Infrastructure.DatabaseManagement on SQLite and the bootstrapper configurations of VelnoLin.Common.Registration.
    /// </summary>
    public class InfrastructureLayerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenterix-infra-" + Guid.NewGuid().ToString("N"));

        public InfrastructureLayerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        [Fact]
        public void TheSqliteDatabaseManagementCreatesANewDatabaseWithItsSchemaOnce()
        {
            var descriptor = new SQLiteDatabaseDescriptorBuilder().WithDataSource(Path.Combine(_folder, "sidexis.db")).Build();
            var management = new CompactDatabaseManagement();
            Assert.False(management.DoesDatabaseExist(descriptor, "SIDEXIS", out _));

            management.CreateDatabase(descriptor, "SIDEXIS", out var error);
            Assert.True(error == string.Empty, error);
            Assert.True(management.DoesDatabaseExist(descriptor, "SIDEXIS", out _));

            // The provisioning job table, which the repository reads and writes in plain SQL, keeps a server job.
            var version = SidexisProductInformation.Sidexis431;
            var job = new ProvisioningJobItem
            {
                Id = Guid.NewGuid(), PackageId = SidexisProductInformation.Sidexis4PackageId, VersionId = version.VersionId, Version = "4.3.1",
                StartedAt = new DateTime(2024, 3, 4, 5, 6, 7), IsContinuation = true, JobType = 2, TargetType = 0, Target = "server",
                JobStatus = 1, DbPort = 1433, DbSqlServerBrowserIsActive = true, DbBackupTime = new TimeSpan(2, 30, 15),
                SecuredDataServicesPort = 13001, HighSecuredAppServicesPort = 13002, RabbitMqServicePort = 5672, PdataPath = "/srv/pdata"
            };
            ProvisioningJobRepository.Save(descriptor, job.PackageId, job.VersionId, job, out error);
            Assert.True(error == string.Empty, error);

            var loaded = ProvisioningJobRepository.LoadServerItem(descriptor, job.PackageId, job.VersionId, job.JobType, out error);
            Assert.True(error == string.Empty, error);
            Assert.Equal((job.Id, job.StartedAt, true, 1433, true, new TimeSpan(2, 30, 15), 13002, "/srv/pdata"),
                (loaded.Id, loaded.StartedAt, loaded.IsContinuation, loaded.DbPort.Value, loaded.DbSqlServerBrowserIsActive.Value,
                    loaded.DbBackupTime.Value, loaded.HighSecuredAppServicesPort, loaded.PdataPath));

            // An existing database is reported and left as it is.
            management.CreateDatabase(descriptor, "SIDEXIS", out error);
            Assert.Contains("exists already", error);
            Assert.NotNull(ProvisioningJobRepository.LoadServerItem(descriptor, job.PackageId, job.VersionId, job.JobType, out _));
        }
    }

    /// <summary>
    /// The data services as a client in the ClientServer role reaches them: its REST client posts each call to the
    /// service's controller on the server, with the protobuf serializer of the configurations.
    /// </summary>
    [Collection("SQLite data layer")]
    public class DataServicesOverHttpTests
    {
        [Fact]
        public void AClientSavesAndFindsARoleThroughTheServersRoleDataService()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var serializer = new ProtobufSerializer(new ProtobufTypeModelProvider(RuntimeTypeModel.Create()));
            var service = new RoleDataService(new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance()));

            // The server's own Web API configuration, whose container builds the controller.
            var container = new FenterixContainer(new UnityContainer());
            container.RegisterSingletonInstance<IRoleDataService>(service);
            container.RegisterSingletonInstance<ISerializer>(new ProtobufSerializer(new ProtobufTypeModelProvider(RuntimeTypeModel.Create())));
            var config = WebApiHost.CreateConfiguration(container, new[] { typeof(RoleDataServiceController) }, "/");

            var client = new RoleDataServiceClient(new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") }, serializer);
            var name = "Radiologist-" + Guid.NewGuid().ToString("N");

            var saved = client.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = name, IsVisible = true });
            Assert.True(saved.Key > 0);
            Assert.Equal((saved.Guid, name), (client.GetUserRoleByName(name).Guid, service.GetByGuid(saved.Guid).RoleName));
            Assert.Null(client.GetUserRoleByName("no such role"));
            Assert.Contains(client.GetAll(), role => role.Guid == saved.Guid);
            // The service's refusal reaches the client as the failed call.
            Assert.Throws<InvalidOperationException>(() => client.GetUserRoleByName(""));
        }
    }
}
