namespace VelnoLin.Tools.Extensions.Communication
{
    using System;
    using System.Collections.Generic;

    using VelnoLin.Tools.Communication;

    /// <summary>
    /// Interface for services provided by service hosts.
    /// </summary>
    public interface IServiceHostRegistrar
    {
        /// <summary>
        /// Gets the service host infos.
        /// </summary>
        /// <value>
        /// The service host infos.
        /// </value>
        IEnumerable<EndpointConfiguration> ServiceHostInfos { get; }

        /// <summary>
        /// Gets the streaming service host infos
        /// </summary>
        IEnumerable<EndpointConfiguration> StreamingServiceHostInfos { get; }

        /// <summary>
        /// Registers a host for a service.
        /// </summary>
        /// <param name="serviceFacadeFactory">A factory method to create the instance of type <typeparamref name="T"/></param>
        /// <param name="relativeAddress">The relative address the service can be called at.</param>
        /// <param name="metadata">Some metadata describing the service</param>
        void RegisterHost<T>(Func<T> serviceFacadeFactory, string relativeAddress, ServiceMetadata<T> metadata) where T : class;

        /// <summary>
        /// Registers a host for a service that supports streaming.
        /// </summary>
        /// <param name="serviceFacadeFactory">A factory method to create the instance of type <typeparamref name="T"/></param>
        /// <param name="relativeAddress">The relative address the service can be called at.</param>
        /// <param name="metadata">Some metadata describing the service</param>
        void RegisterStreamingHost<T>(Func<T> serviceFacadeFactory, string relativeAddress, ServiceMetadata<T> metadata) where T : class;
    }
}
