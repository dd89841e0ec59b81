using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.WcfProxy;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// Serves the WCF services that the <see cref="IServiceHostRegistrar"/> collected: one <see cref="ServiceHost"/> a
    /// service at its relative address below the base address, on each of the given bindings, with the service instance
    /// that its factory gives and the server behaviours of the <see cref="ServiceBehaviourRegistrar"/>. A streaming service
    /// takes its buffered calls there and its streamed calls at "Streaming" below it.
    /// </summary>
    public sealed class WcfHost : IDisposable
    {
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

        public WcfHost(IServiceHostRegistrar registrar, Uri baseAddress, IList<Binding> bindings, IList<Binding> streamingBindings)
        {
            foreach (var service in registrar.ServiceHostInfos)
            {
                _hosts.Add(CreateHost(service, baseAddress, bindings));
            }

            foreach (var service in registrar.StreamingServiceHostInfos)
            {
                _hosts.Add(CreateHost(service, baseAddress, bindings));
                // The streamed calls on a host of their own: Mono's host answers no endpoint below its own address.
                _hosts.Add(CreateHost(service, new Uri(baseAddress, service.RelativeAddress + "/"), streamingBindings, "Streaming"));
            }
        }

        public IEnumerable<Uri> Addresses => _hosts.SelectMany(host => host.Description.Endpoints).Select(endpoint => endpoint.Address.Uri);

        public void Open() => _hosts.ForEach(host => host.Open());

        public void Dispose()
        {
            foreach (var host in _hosts)
            {
                if (host.State == CommunicationState.Opened)
                {
                    host.Close();
                }
                else
                {
                    host.Abort();
                }
            }
        }

        private static ServiceHost CreateHost(EndpointConfiguration service, Uri baseAddress, IEnumerable<Binding> bindings, string relativeAddress = null)
        {
            var host = new ServiceHost(service.ServiceFacadeFactory(), new Uri(baseAddress, relativeAddress ?? service.RelativeAddress));
            // One instance serves every call, as the factory hands it out.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            // No help page: Mono opens its listener through a transaction flow channel that leaves a completed
            // transaction as the opening thread's ambient one, which fails every later database session there.
            host.Description.Behaviors.Find<ServiceDebugBehavior>().HttpHelpPageEnabled = false;
            foreach (var registration in ServiceBehaviourRegistrar.GetServerBehaviourRegistrations())
            {
                if (!host.Description.Behaviors.Contains(registration.Key))
                {
                    host.Description.Behaviors.Add(registration.Value());
                }
            }

            foreach (var binding in bindings)
            {
                host.AddServiceEndpoint(service.Metadata.ServiceInterfaceType, binding, string.Empty);
            }

            return host;
        }
    }
}
