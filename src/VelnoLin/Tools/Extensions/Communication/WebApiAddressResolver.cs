using System;
using System.Net.Http;
using VelnoLin.Tools.Configuration;

namespace VelnoLin.Tools.Extensions.Communication
{
    /// <summary>
    /// The base addresses of the Web API routes, on the host name that the request came in on and below the root of the
    /// hosted routes: the request's own port for the plain routes, and the secured and highly secured app-services ports
    /// (with the secured transport) of the <see cref="ServiceConsumerConfiguration"/> for the others.
    /// </summary>
    public class WebApiAddressResolver : IWebApiAddressResolver, ISecuredWebApiAddressResolver
    {
        public string GetBaseAddress(HttpRequestMessage request) =>
            request.RequestUri.GetLeftPart(UriPartial.Authority) + RouteRoot(request);

        public string GetSecuredBaseAddress(HttpRequestMessage request) =>
            Address(request, ServiceConsumerConfiguration.GetInstance().SecuredAppServicesPort);

        public string GetHighlySecuredBaseAddress(HttpRequestMessage request) =>
            Address(request, ServiceConsumerConfiguration.GetInstance().HighSecuredAppServicesPort);

        private static string Address(HttpRequestMessage request, string port) =>
            $"{ServiceConsumerConfiguration.GetInstance().SecuredAppServicesHttpTransport}://{request.RequestUri.Host}:{port}{RouteRoot(request)}";

        /// <summary>
        /// The virtual path root of the routes without its closing slash: empty where they stand at the top.
        /// </summary>
        private static string RouteRoot(HttpRequestMessage request) =>
            (request.GetRequestContext()?.VirtualPathRoot ?? "/").TrimEnd('/');
    }
}
