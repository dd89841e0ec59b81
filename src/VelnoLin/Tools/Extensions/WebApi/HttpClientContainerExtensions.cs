using System;
using System.Collections.Generic;
using System.Net.Http;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// How a data service client talks to its server: its serializer and the set-up of its HTTP client.
    /// </summary>
    public class HttpClientConfiguration
    {
        private readonly List<Action<HttpClient>> _httpClientConfigurations = new List<Action<HttpClient>>();

        public ISerializer Serializer { get; set; }

        public HttpClientConfiguration ConfigureHttpClient(Action<HttpClient> configureHttpClient)
        {
            _httpClientConfigurations.Add(configureHttpClient ?? throw new ArgumentNullException(nameof(configureHttpClient)));
            return this;
        }

        /// <summary>
        /// A new HTTP client, set up by every configuration in turn.
        /// </summary>
        public HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            _httpClientConfigurations.ForEach(configure => configure(httpClient));
            return httpClient;
        }
    }

    public static class HttpClientContainerExtensions
    {
        /// <summary>
        /// Registers one client for the interface, created on first use with its own HTTP client and the serializer of
        /// the configuration (the constructor of a client takes both).
        /// </summary>
        public static IFenterixContainer RegisterHttpClient<TClientInterface, TClientImplementation>(this IFenterixContainer container,
            Action<HttpClientConfiguration> configure)
            where TClientImplementation : class, TClientInterface
        {
            var configuration = new HttpClientConfiguration();
            configure(configuration);

            container.Fluent(c => c.Register<TClientInterface>(() =>
                    (TClientInterface)Activator.CreateInstance(typeof(TClientImplementation), configuration.CreateHttpClient(), configuration.Serializer))
                .SetRole<TClientInterface>()
                .Singleton());
            return container;
        }
    }
}
