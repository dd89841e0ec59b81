using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using Microsoft.AspNet.SignalR;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Tools;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// What the server serves, from what the registrars of its container collected, at the addresses of the
    /// <see cref="ServiceConsumerConfiguration"/> on the configured server name: the Web API controllers of the app
    /// services on the app-services port and on the secured ones, the data services' controllers on the secured
    /// data-services port, the WCF services on the data-services port with the configured bindings, and the notification
    /// hub's connections (SignalR) below the plain app services' root.
    /// </summary>
    public sealed class ServerHosting : IDisposable
    {
        private readonly WebApiHost _dataServices;
        private readonly WcfHost _services;
        private readonly HubListener _notifications;

        public ServerHosting(IFenterixContainer container)
        {
            var configuration = ServiceConsumerConfiguration.GetInstance();
            Prefixes = new[]
            {
                Prefix(configuration.AppServicesHttpTransport, configuration.Server, configuration.AppServicesPort, configuration.AppServicesUrlRoot),
                Prefix(configuration.SecuredAppServicesHttpTransport, configuration.Server, configuration.SecuredAppServicesPort, configuration.AppServicesUrlRoot),
                Prefix(configuration.SecuredAppServicesHttpTransport, configuration.Server, configuration.HighSecuredAppServicesPort, configuration.AppServicesUrlRoot),
                Prefix(configuration.SecuredDataServicesHttpTransport, configuration.Server, configuration.SecuredDataServicesPort, configuration.UrlRoot)
            };

            var appServices = WebApiHost.CreateConfiguration(container,
                container.Resolve<IWebApiRegistrar>().WebApiServiceHostInfos.Select(info => info.ControllerType), "/" + configuration.AppServicesUrlRoot);
            // The entry point lists the routes that the app services' configuration describes.
            container.RegisterSingletonInstance<IApiExplorer>(appServices.Services.GetApiExplorer());
            AppServices = new WebApiHost(appServices, Prefixes.Take(3));

            var dataServices = WebApiHost.CreateConfiguration(container,
                container.Resolve<IDataServicesRegistrar>().ApplicationParts.SelectMany(part => part.GetLoadableTypes()).Where(IsDataServiceController),
                "/" + configuration.UrlRoot);
            _dataServices = new WebApiHost(dataServices, Prefixes.Skip(3));

            var bindings = new ServiceModelConfigHelper();
            _services = new WcfHost(container.Resolve<IServiceHostRegistrar>(),
                new Uri(Prefix(configuration.HttpTransport, configuration.Server, configuration.DataServicesPort, configuration.UrlRoot)),
                bindings.CreateBindingsFromConfiguration("services").ToList(), bindings.CreateBindingsFromConfiguration("streamingservices").ToList());

            // The clients' notification senders and receivers connect to the hub there; a client's push runs on a hub the container builds.
            GlobalHost.DependencyResolver.Register(typeof(NotificationServiceHub), container.Resolve<NotificationServiceHub>);
            _notifications = new HubListener(Prefixes[0]);
        }

        /// <summary>
        /// The app services' host, which the bootstrapper's OWIN start-up hook gets as its app builder.
        /// </summary>
        public WebApiHost AppServices { get; }

        /// <summary>
        /// The roots of the app services (plain, secured, highly secured) and of the data services.
        /// </summary>
        public IReadOnlyList<string> Prefixes { get; }

        public IEnumerable<Uri> ServiceAddresses => _services.Addresses;

        public void Start()
        {
            // The app services' entry point answers last, once the services beside it are open.
            _services.Open();
            _notifications.Start();
            _dataServices.Start();
            AppServices.Start();
        }

        public void Dispose()
        {
            _services.Dispose();
            _notifications.Dispose();
            _dataServices.Dispose();
            AppServices.Dispose();
        }

        private static string Prefix(string transport, string server, string port, string root) => $"{transport}://{server}:{port}/{root.Trim('/')}/";

        private static bool IsDataServiceController(Type type)
        {
            for (var current = type; current != null && !type.IsAbstract; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(DataServiceControllerBase<>))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
