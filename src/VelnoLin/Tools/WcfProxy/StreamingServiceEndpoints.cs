using System.ServiceModel.Description;

namespace VelnoLin.Tools.WcfProxy
{
    /// <summary>
    /// The two client endpoints of a streaming service: one for the streamed calls, one for the others.
    /// </summary>
    public class StreamingServiceEndpoints
    {
        public StreamingServiceEndpoints(ServiceEndpoint streamingServiceEndpoint, ServiceEndpoint bufferedServiceEndpoint)
        {
            StreamingServiceEndpoint = streamingServiceEndpoint;
            BufferedServiceEndpoint = bufferedServiceEndpoint;
        }

        public ServiceEndpoint StreamingServiceEndpoint { get; }

        public ServiceEndpoint BufferedServiceEndpoint { get; }
    }
}
