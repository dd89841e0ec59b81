using System;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Evvovik.Api.AppServices.V2.Types.Patient;
using ImpromptuInterface;
using Newtonsoft.Json;
using Microsoft.Practices.Unity;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Common;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Services.Host;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.ServiceDiscovery;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The app services as their facade stubs register them with the server's registrars: each stub hands on the
    /// controllers of its own version, and the controllers come from the container as the server resolves them.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ApiTests
    {
        /// <summary>
        /// A patient created with PUT v2/patient is stored by the patient data service on the SQLite database and read
        /// back with GET v2/patient/{id}, over the Web API configuration of the controllers that the V2 stub registered.
        /// </summary>
        [Fact]
        public async Task APatientCreatedThroughTheV2PatientRouteIsReadBackFromTheDatabase()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var repository = new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance());
            var (container, registrar) = RegisterStub("Evvovik.Api.AppServices.V2.AppServicesServerFacadeStub");
            var receiver = new StandaloneNotificationReceiver();
            container.Fluent(c => c.RegisterSingletonInstance(new LegacyPatientDataService(repository, new NotificationManager(new NotificationRegistry(), receiver),
                new NotificationSendingManager(new StandaloneNotificationSender(receiver)), LoggerService.GetInstance(), new FenterixEventAggregator())).SetRole<IPatientDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(new UserDataService(repository)).SetRole<IUserDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(new RoleDataService(repository)).SetRole<IRoleDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(new WebApiAddressResolver()).SetRole<IWebApiAddressResolver>());
            var config = WebApiHost.CreateConfiguration(container, registrar.WebApiServiceHostInfos.Select(it => it.ControllerType), "/");

            using (var client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://server:8080/") })
            {
                var created = await client.PutAsync("v2/patient", new StringContent(
                    "{\"FirstName\":\"Greta\",\"LastName\":\"Api-V2\",\"Sex\":\"Female\",\"BirthDate\":\"1981-05-17T00:00:00\",\"CardId\":\"V2-17\"}",
                    Encoding.UTF8, "application/json"));
                Assert.Equal(HttpStatusCode.OK, created.StatusCode);
                var id = JsonConvert.DeserializeObject<PatientInfo>(await created.Content.ReadAsStringAsync()).Id;
                Assert.NotEqual(Guid.Empty, id);

                var read = await client.GetAsync($"v2/patient/{id:D}");
                Assert.Equal(HttpStatusCode.OK, read.StatusCode);
                var patient = JsonConvert.DeserializeObject<PatientInfo>(await read.Content.ReadAsStringAsync());
                Assert.Equal(("Greta", "Api-V2", Evvovik.Api.AppServices.V2.Types.Patient.Sex.Female, "V2-17"),
                    (patient.FirstName, patient.LastName, patient.Sex, patient.CardId));
                Assert.Equal(new DateTime(1981, 5, 17), patient.BirthDate);
                Assert.Equal($"http://server:8080/v2/patient/{id:D}/media", patient.MediaListUrl);
            }
        }

        /// <summary>
        /// The V5 environment answers the server version of the target version configuration (the test assembly's
        /// configuration, as the server program's carries it), through the controller that the V5 stub registered;
        /// the stub registers V5's controllers only, not those of the other versions in the same library.
        /// </summary>
        [Fact]
        public void TheV5EnvironmentAnswersTheServerVersionOfTheTargetVersion()
        {
            var (container, registrar) = RegisterStub("Evvovik.Api.AppServices.V5.AppServicesServerFacadeStub");
            container.Fluent(c => c.RegisterSingletonInstance(Unused<ISiteManager>()).SetRole<ISiteManager>());
            container.Fluent(c => c.RegisterSingletonInstance(Unused<IFenterixCategorizedConfiguration>()).SetRole<IFenterixCategorizedConfiguration>());

            var hosted = registrar.WebApiServiceHostInfos.Select(it => it.ControllerType).ToList();
            Assert.Contains(hosted, it => it.FullName == "Evvovik.Api.AppServices.V5.Patients.V5PatientServiceFacade");
            Assert.All(hosted, it => Assert.StartsWith("Evvovik.Api.AppServices.V5.", it.FullName));

            var controller = container.Resolve(hosted.Single(it => it.Name == "V5EnvironmentController"));
            var version = (Evvovik.Api.AppServices.V5.Types.ServerInfo.VersionInfo) controller.GetType().GetMethod("GetServerVersion").Invoke(controller, null);

            Assert.Equal(4, version.Major);
            Assert.Equal(3, version.Minor);
            Assert.Equal(2, version.Build);
        }

        /// <summary>
        /// The V2 patient list reads its text parameters before it asks the data service: a page size below zero or
        /// a page index that is no number is refused with 400, naming the parameter.
        /// </summary>
        [Fact]
        public void TheV2PatientListRefusesABadPageParameterNamingIt()
        {
            var (container, registrar) = RegisterStub("Evvovik.Api.AppServices.V2.AppServicesServerFacadeStub");
            container.Fluent(c => c.RegisterSingletonInstance(Unused<IPatientDataService>()).SetRole<IPatientDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(Unused<IUserDataService>()).SetRole<IUserDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(Unused<IRoleDataService>()).SetRole<IRoleDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(Unused<IWebApiAddressResolver>()).SetRole<IWebApiAddressResolver>());

            var controller = (Evvovik.Api.AppServices.V2.Patients.V2PatientServiceFacade) container.Resolve(
                registrar.WebApiServiceHostInfos.Select(it => it.ControllerType).Single(it => it.Name == "V2PatientServiceFacade"));

            AssertBadRequest("pageSize", () => controller.List("-1", "0"));
            AssertBadRequest("pageIndex", () => controller.List("10", "first"));
            AssertBadRequest("orderBy", () => controller.List("10", "0", orderBy: "weight"));
        }

        private static void AssertBadRequest(string parameter, Action call)
        {
            var refused = Assert.Throws<HttpResponseException>(call);
            Assert.Equal(HttpStatusCode.BadRequest, refused.Response.StatusCode);
            Assert.Contains(parameter, refused.Response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// A container with the registrars and services that the server's stubs resolve while they register, after
        /// the stub of the given type registered its components.
        /// </summary>
        internal static (IFenterixContainer Container, WebApiRegistrar Registrar) RegisterStub(string stubTypeName)
        {
            var container = new FenterixContainer(new UnityContainer());
            var registrar = new WebApiRegistrar();
            container.Fluent(c => c.RegisterSingletonInstance(registrar).SetRole<IWebApiRegistrar>().SetRole<IWebApiMetadata>());
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(new Discovery()).SetRole<IDiscoveryServiceRegistrar>());
            container.Fluent(c => c.RegisterSingletonInstance(new VelnoLin.Data.Services.ProvisioningService()).SetRole<IProvisioningService>());

            var stub = (FenterixFacadeStub) Activator.CreateInstance(typeof(FenterixFacadeStub).Assembly.GetType(stubTypeName, true), true);
            stub.RegisterComponents(container);
            return (container, registrar);
        }

        /// <summary>
        /// A service that the job at hand does not use: any call to it fails.
        /// </summary>
        internal static T Unused<T>() where T : class => new NoMembers().ActLike<T>();

        private sealed class NoMembers : DynamicObject
        {
        }

        /// <summary>
        /// The server's discovery registrar (the program that hosts the stubs brings its own): takes what the stubs
        /// announce.
        /// </summary>
        private sealed class Discovery : IDiscoveryServiceRegistrar
        {
            public void RegisterEndpointInfo(IEndpointInfoProvider endpointInfoProvider)
            {
            }
        }
    }
}
