/*
 * Keeps a list of endpoint descriptions gathered from providers and uses it for two jobs:
 * registering the endpoints without HTTPS at a Evvovik server, and feeding every endpoint to a
 * local discovery host worker. Publish first connects, either to a configured address and port or
 * by multicast discovery, and then registers each endpoint. Unpublish deregisters the same subset
 * by service GUID and disposes the connection. The endpoint list and the server connection are
 * shared by all paths, so endpoints must be registered before Publish or StartDiscoveryHost runs
 * if they are to be included. After a discovery connect, a server-found event triggers publishing
 * again.
 */
using Newtonsoft.Json.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Server.Api;
using Evvovik.Server.Api.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.ServiceDiscovery
{
    /// <summary>
    /// Collects endpoint infos, registers them at a Evvovik server found by configuration or
    /// multicast, and runs the local discovery responder for them.
    /// </summary>
    public class DiscoveryServiceManager : IDiscoveryServiceRegistrar, IDiscoveryServiceManager
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Holds only non-null results from providers and is the single source for both the server
        /// registration and the local discovery host.
        /// </summary>
        private readonly List<EndpointInfo> _endpoints;
        private readonly ServiceDiscoveryHostWorker _discoveryHostWorker;
        /// <summary>
        /// Null until the first connect attempt and replaced by a fresh register on every later
        /// attempt; the deregistration paths test it for null before using it.
        /// </summary>
        private IServiceRegister _evvovikServer;
        private object _registrationLock;

        public DiscoveryServiceManager(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _endpoints = new List<EndpointInfo>();

            _discoveryHostWorker = new ServiceDiscoveryHostWorker(loggerService);
            _registrationLock = new object();
        }

        public void RegisterEndpointInfo(IEndpointInfoProvider endpointInfo)
        {
            EndpointInfo endptInfo;

            // A provider that returns null is skipped without logging, so the list never holds
            // null entries; adding the same endpoint twice is not prevented.
            if ((endptInfo = endpointInfo.TryBuildEndpointInfo()) != null)
            {
                _endpoints.Add(endptInfo);
            }
        }

        public void Publish()
        {
            if (!_endpoints.Any())
            {
                _logger.Warn("No services registered to publish.");
                return;
            }

            _logger.Debug("Trying to connect to Evvovik server");

            // Publish stops here when connecting throws or multicast discovery finds no server; a
            // manual configuration always counts as connected.
            if (!ConnectToEvvovikServer())
            {
                _logger.Warn("Connection to Evvovik server failed");
                return;
            }

            // Only endpoints without HTTPS are registered at the Evvovik server; HTTPS endpoints
            // are still served by the local discovery host.
            List<EndpointInfo> endpointInfos = _endpoints.Where(ep => !ep.IsHttpsEnabled).ToList();

            if (!endpointInfos.Any())
            {
                _logger.Info("No services to register at Evvovik server ");
                return;
            }

            _logger.Info("Attempting to register services at Evvovik server");

            // Every endpoint is attempted even if an earlier one fails; each outcome is logged per
            // endpoint.
            PublishServiceEndpoints(endpointInfos);
        }
        public void Unpublish()
        {
            if (!_endpoints.Any())
            {
                _logger.Warn("No services deregister to publish. Neither in Evvovik server nor Hub.");
                return;
            }

            string currentEvvovikServer = null;
            // Unpublish acts only when a register exists and holds a non-empty IP address;
            // otherwise nothing is deregistered or disposed.
            if (_evvovikServer != null)
                currentEvvovikServer = _evvovikServer.ServerIpAddress;

            if (string.IsNullOrEmpty(currentEvvovikServer))
            {
                _logger.Warn("No services deregister to publish. Neither in Evvovik server nor Hub.");
                return;
            }

            List<EndpointInfo> endpointInfos = _endpoints.Where(ep => !ep.IsHttpsEnabled).ToList();

            if (!endpointInfos.Any())
            {
                _logger.Info("No services to deregister at Evvovik server ");
            }
            else
            {
                _logger.Info("Attempting to deregister services at Evvovik server");

                UnpublishServiceEndpoints(endpointInfos);
            }

            // Dispose runs whenever a server address was known, even when no endpoint needed
            // deregistering.
            _evvovikServer.Dispose();
        }
        public void StartDiscoveryHost(int listenOnPort)
        {
            // With no endpoints, the worker is neither refreshed nor started.
            if (_endpoints == null || !_endpoints.Any())
            {
                _logger.Error(
                    "Attention: Sidexis Server Discovery won't provide any results. List of endpoints is either null or empty");
                return;
            }
            // The worker receives the endpoint list before DoWork is called with the port.
            _discoveryHostWorker.RefreshEndpoints(_endpoints);
            _discoveryHostWorker.DoWork(listenOnPort);
        }



        public void StopDiscoveryHost()
        {
            _discoveryHostWorker.RequestStop();
        }


        /// <summary>
        /// The endpoint is passed as object and cast on each use, so any other type throws
        /// InvalidCastException. new Version parses ProductVersion: "2.1.0" gives 2.1.0, while
        /// "2.x" or null throws, and PublishServiceEndpoint catches that and reports a failure. The
        /// fixed Name string is reused as the relation of the nested tenant link, which points to
        /// the same Url as the self link.
        /// </summary>
        private static ServiceRegisterDto CreateServiceToRegister(object serviceEndpointInfo)
        {
            return new ServiceRegisterDto
            {
                Name = "817bb19c-95cb-40f3-9501-b7baa1d35cc5",
                Description = ((EndpointInfo)serviceEndpointInfo).ServiceName ?? "",
                DisplayName = ((EndpointInfo)serviceEndpointInfo).Description ?? "",
                Guid = ((EndpointInfo)serviceEndpointInfo).StaticServiceGuid.ToString(),
                Version = new Version(((EndpointInfo)serviceEndpointInfo).ProductVersion),
                Links = new LinkDto
                {
                    Items = new List<Link>
                    {
                        new Link(((EndpointInfo)serviceEndpointInfo).Url, "self"),
                        new Link("tenants", new List<Link>
                        {
                            new Link(((EndpointInfo)serviceEndpointInfo).Url, "817bb19c-95cb-40f3-9501-b7baa1d35cc5"),
                        })
                    }
                }
            };
        }

        private static string GetLogMessage(object serviceEndpointInfo, object actionName)
        {
            return string.Format("Service: {0} ({1}) - Tenant: {2} " + actionName + ". Url: {3}",
                ((EndpointInfo)serviceEndpointInfo).ServiceName,
                ((EndpointInfo)serviceEndpointInfo).StaticServiceGuid,
                ((EndpointInfo)serviceEndpointInfo).Description,
                ((EndpointInfo)serviceEndpointInfo).Url);
        }

        private bool ConnectToEvvovikServer()
        {
            EvvovikServerConfiguration evvovikServerConfiguration;

            try
            {
                // A new register is created on every call, so handlers attached to an earlier one
                // stay on that instance.
                _evvovikServer = new ServiceRegister();
                evvovikServerConfiguration = EvvovikServerConfiguration.GetInstance();

                // The manual path only sets address and port and then returns true without
                // contacting the server; an unreachable server shows up only when registering.
                if (IsConfiguredManually(evvovikServerConfiguration))
                {
                    ConnectManually(_evvovikServer, evvovikServerConfiguration);
                }
                else
                {
                    return ConnectViaDiscovery(evvovikServerConfiguration);
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to construct Evvovik.ServerApi", exception);
                return false;
            }

            return true;
        }

        private void ConnectManually(IServiceRegister evvovikServer, EvvovikServerConfiguration evvovikServerConfiguration)
        {
            _logger.InfoFormat("Connecting to manually configured Evvovik-Server at {0}:{1}", evvovikServerConfiguration.ServerIpAddress, evvovikServerConfiguration.ServerPort);
            evvovikServer.ServerIpAddress = evvovikServerConfiguration.ServerIpAddress;
            evvovikServer.ServerPort = evvovikServerConfiguration.ServerPort;
        }

        private bool ConnectViaDiscovery(EvvovikServerConfiguration evvovikServerConfiguration)
        {
            var success = DiscoverEvvovikServer(evvovikServerConfiguration);
            // Subscribing happens even when discovery failed, so a server that is found later
            // still receives the endpoints through HandleOnRaiseServerFoundEvent.
            SubscribeForEvvovikServerEvents();
            return success;
        }


        private bool IsConfiguredManually(EvvovikServerConfiguration evvovikServerConfiguration)
        {
            if (string.IsNullOrEmpty(evvovikServerConfiguration.ServerIpAddress))
            {
                return false;
            }

            return evvovikServerConfiguration.ServerPort != 0;
        }

        private void SubscribeForEvvovikServerEvents()
        {
            _evvovikServer.RaiseServerLostEvent += HandleOnRaiseServerLostEvent;
            _evvovikServer.RaiseServerFoundEvent += HandleOnRaiseServerFoundEvent;
        }

        private void HandleOnRaiseServerLostEvent(object sender, EventArgs args)
        {
            _logger.Info("Evvovik-Server was stopped.");
        }

        private void HandleOnRaiseServerFoundEvent(object sender, EventArgs args)
        {
            // The cast assumes the register raises this event with ServerFoundEventArgs; any other
            // args type throws here.
            var serverFound = (ServerFoundEventArgs)args;

            _logger.Info($"Evvovik-Server found. IP: {serverFound.ServerIp}:{serverFound.ServerPort}");

            // The filter reads _endpoints at event time, so endpoints added after Publish are
            // included. The combined result is not used, and failures appear only in the
            // per-endpoint logs.
            PublishServiceEndpoints(_endpoints.Where(ep => !ep.IsHttpsEnabled));
        }

        private bool DiscoverEvvovikServer(EvvovikServerConfiguration evvovikServerConfiguration)
        {
            _logger.InfoFormat("Try to discover Evvovik-Server at {0}:{1} Client-IP: {2}...", evvovikServerConfiguration.MulticastAddress, evvovikServerConfiguration.MulticastPort, evvovikServerConfiguration.MulticastInterfaceIpAddress);

            var result = _evvovikServer.Discovery(evvovikServerConfiguration.MulticastAddress,
                evvovikServerConfiguration.MulticastPort,
                evvovikServerConfiguration.MulticastInterfaceIpAddress);

            if (!result)
            {
                _logger.Warn("Evvovik-Server not available.");
            }

            return result;
        }

        private bool PublishServiceEndpoints(IEnumerable<EndpointInfo> endpoints)
        {
            var success = true;
            // Unlike &&, &= evaluates PublishServiceEndpoint for every endpoint, so one failure
            // skips none of the others; an empty sequence returns true.
            endpoints.ForEach(endpoint => { success &= PublishServiceEndpoint(endpoint); });
            return success;
        }

        private void UnpublishServiceEndpoints(IEnumerable<EndpointInfo> endpoints)
        {
            endpoints.ForEach(UnpublishServiceEndpoint);
        }

        /// <summary>
        /// Errors from building the DTO and from the register call both end as false, each with its
        /// own log message.
        /// </summary>
        private bool PublishServiceEndpoint(EndpointInfo serviceEndpointInfo)
        {
            try
            {
                if (_evvovikServer == null)
                {
                    // The connection result is not checked; if connecting throws, _evvovikServer
                    // may already be set but unconfigured, and any failure on the following
                    // register call ends in the catch below.
                    ConnectToEvvovikServer();
                }

                var serviceRegister = (ServiceRegisterDto)CreateServiceToRegister(serviceEndpointInfo);

                if (!_evvovikServer.RegisterService(serviceRegister))
                {
                    _logger.Warn(GetLogMessage(serviceEndpointInfo, "registration failed"));
                    return false;
                }

                _logger.Info(GetLogMessage(serviceEndpointInfo, "registration successful"));
            }
            catch (Exception exception)
            {
                _logger.Error(GetLogMessage(serviceEndpointInfo, "registration failed with error"), exception);

                return false;
            }

            return true;
        }

        private void UnpublishServiceEndpoint(EndpointInfo serviceEndpointInfo)
        {
            try
            {
                // Without a register there is nothing to deregister from, and the method returns
                // silently.
                if (_evvovikServer == null) return;

                // The service is identified by the StaticServiceGuid string, the same value that
                // was sent as Guid at registration.
                if (!_evvovikServer.UnRegisterService(serviceEndpointInfo.StaticServiceGuid.ToString()))
                {
                    _logger.Warn(GetLogMessage(serviceEndpointInfo, "deregistration failed"));
                    return;
                }

                _logger.Info(GetLogMessage(serviceEndpointInfo, "deregistration sucessful"));
            }
            catch (Exception exception)
            {
                _logger.Error(GetLogMessage(serviceEndpointInfo, "deregistration failed with error"), exception);
            }
        }
    }
}
