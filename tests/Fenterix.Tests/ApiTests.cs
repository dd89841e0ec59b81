using System;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Web.Http;
using ImpromptuInterface;
using Microsoft.Practices.Unity;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Common;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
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
    public class ApiTests
    {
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
        private static (QuaraRix Container, WebApiRegistrar Registrar) RegisterStub(string stubTypeName)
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
        private static T Unused<T>() where T : class => new NoMembers().ActLike<T>();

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
