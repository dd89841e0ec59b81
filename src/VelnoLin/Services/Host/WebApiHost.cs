using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using Owin;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// Serves Web API 2 controllers over HTTP: an <see cref="HttpListener"/> takes the requests on its prefixes and hands
    /// each to System.Web.Http's <see cref="HttpServer"/>, whose answer it writes back. No OWIN pipeline runs; the host is
    /// the <see cref="IAppBuilder"/> that the server hands to the bootstrapper's OWIN start-up hook.
    /// </summary>
    public sealed class WebApiHost : IAppBuilder, IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpMessageInvoker _server;

        public WebApiHost(HttpConfiguration configuration, IEnumerable<string> prefixes)
        {
            _server = new HttpMessageInvoker(new HttpServer(configuration));
            foreach (var prefix in prefixes.Distinct())
            {
                _listener.Prefixes.Add(prefix);
            }
        }

        /// <summary>
        /// The routes of the given controllers below the virtual path root, each controller built by the container.
        /// </summary>
        public static HttpConfiguration CreateConfiguration(IFenterixContainer container, IEnumerable<Type> controllerTypes, string virtualPathRoot)
        {
            var configuration = new HttpConfiguration(new HttpRouteCollection(virtualPathRoot));
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new ControllerTypes(controllerTypes.Distinct().ToList()));
            configuration.DependencyResolver = new ContainerDependencyResolver(container);
            configuration.MapHttpAttributeRoutes();
            configuration.EnsureInitialized();
            return configuration;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }

            _listener.Close();
            _server.Dispose();
        }

        private async Task AcceptAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                var _ = Task.Run(() => ServeAsync(context));
            }
        }

        private async Task ServeAsync(HttpListenerContext context)
        {
            try
            {
                using (var request = ToRequest(context.Request))
                using (var response = await _server.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    context.Response.StatusDescription = response.ReasonPhrase ?? response.StatusCode.ToString();
                    foreach (var header in response.Headers.Concat(response.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>()))
                    {
                        if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        foreach (var value in header.Value)
                        {
                            context.Response.AppendHeader(header.Key, value);
                        }
                    }

                    if (response.Content != null)
                    {
                        var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        context.Response.ContentLength64 = body.Length;
                        if (context.Request.HttpMethod != "HEAD")
                        {
                            await context.Response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static HttpRequestMessage ToRequest(HttpListenerRequest listenerRequest)
        {
            var request = new HttpRequestMessage(new HttpMethod(listenerRequest.HttpMethod), listenerRequest.Url);
            // A request always carries its content, an empty one without a body, as Web API's own hosts give it.
            request.Content = new StreamContent(listenerRequest.InputStream);

            foreach (var name in listenerRequest.Headers.AllKeys)
            {
                var values = listenerRequest.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                {
                    request.Content?.Headers.TryAddWithoutValidation(name, values);
                }
            }

            request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>(() => listenerRequest.IsLocal);
            return request;
        }

        /// <summary>
        /// The controllers that the host serves, instead of every controller of the loaded assemblies.
        /// </summary>
        private sealed class ControllerTypes : IHttpControllerTypeResolver
        {
            private readonly ICollection<Type> _types;

            public ControllerTypes(ICollection<Type> types) => _types = types;

            public ICollection<Type> GetControllerTypes(IAssembliesResolver assembliesResolver) => _types;
        }

        /// <summary>
        /// Builds controllers and the services registered in the container; Web API's own services stay its defaults.
        /// </summary>
        private sealed class ContainerDependencyResolver : IDependencyResolver
        {
            private readonly IFenterixContainer _container;

            public ContainerDependencyResolver(IFenterixContainer container) => _container = container;

            public object GetService(Type serviceType) =>
                _container.IsTypeRegistered(serviceType) || typeof(System.Web.Http.Controllers.IHttpController).IsAssignableFrom(serviceType) && !serviceType.IsAbstract
                    ? _container.Resolve(serviceType)
                    : null;

            public IEnumerable<object> GetServices(Type serviceType) => Enumerable.Empty<object>();

            public IDependencyScope BeginScope() => this;

            public void Dispose()
            {
            }
        }
    }
}
