using System.ServiceModel;
using System.ServiceModel.Description;

namespace VelnoLin.Tools.WcfProxy
{
    /// <summary>
    /// Builds the client endpoints of the services from the client endpoints that the configuration
    /// file names, with the client behaviours registered at the <see cref="ServiceBehaviourRegistrar"/>.
    /// </summary>
    public static class ServiceEndpointFactory
    {
        /// <summary>
        /// The client endpoint of that name in the configuration file: its address, binding and behaviours.
        /// </summary>
        public static ServiceEndpoint CreateServiceEndpoint<T>(string endpointName)
        {
            // The channel factory reads the named client endpoint of the configuration file; it
            // throws when the file has no such endpoint for the contract.
            var serviceEndpoint = new ChannelFactory<T>(endpointName).Endpoint;

            foreach (var registration in ServiceBehaviourRegistrar.GetClientBehaviourRegistrations())
            {
                if (!serviceEndpoint.EndpointBehaviors.Contains(registration.Key))
                    serviceEndpoint.EndpointBehaviors.Add(registration.Value());
            }

            return serviceEndpoint;
        }

        /// <summary>
        /// The configured client endpoint of that name, at the address of that name below the given root URL.
        /// </summary>
        public static ServiceEndpoint CreateServiceEndpoint<T>(string rootUrl, string endpointName)
        {
            var serviceEndpoint = CreateServiceEndpoint<T>(endpointName);
            serviceEndpoint.Address = new EndpointAddress(rootUrl.TrimEnd('/') + "/" + endpointName);
            return serviceEndpoint;
        }

        /// <summary>
        /// The endpoint pair of a streaming service: the configured client endpoint of that name for
        /// the buffered calls, and the one of that name with the suffix "Streaming" for the streamed calls.
        /// </summary>
        public static StreamingServiceEndpoints CreateStreamingServiceEndpoint<T>(string endpointName)
        {
            return new StreamingServiceEndpoints(
                CreateServiceEndpoint<T>(endpointName + "Streaming"),
                CreateServiceEndpoint<T>(endpointName));
        }
    }
}
