/*
 * Builds typed WCF client proxies from service metadata and one of three endpoint sources: a
 * ServiceEndpoint, a configuration endpoint name, or a streaming and buffered endpoint pair. Each
 * proxy gets its own logger, named after the proxy type and the contract.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Communication;
using System.ServiceModel.Description;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy;

public class WcfClientProxyGenerator
{
    private readonly ILoggerService _loggerService;

    public WcfClientProxyGenerator(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    /// <summary>
    /// Creates a proxy for requested service
    /// </summary>
    public T Create<T>(ServiceMetadata<T> metadata, ServiceEndpoint serviceEndpoint) where T : class
        => new WcfClientProxy<T>(metadata, serviceEndpoint, CreateLogger<T>(), false).Value;

    /// <summary>
    /// Creates a proxy for requested service
    /// </summary>
    public T Create<T>(ServiceMetadata<T> metadata, ServiceEndpoint streamingServiceEndpoint, ServiceEndpoint bufferedServiceEndpoint) where T : class
        => new RelayProxy<T>(metadata, streamingServiceEndpoint, bufferedServiceEndpoint, CreateLogger<T>()).Value;

    /// <summary>
    /// Creates a proxy for requested service
    /// </summary>
    public T Create<T>(ServiceMetadata<T> metadata, string endpointConfigurationName) where T : class
        => new WcfClientProxy<T>(metadata, endpointConfigurationName, CreateLogger<T>()).Value;

    /// <summary>
    /// Type.Name of the generic proxy includes its arity, so for a contract IExample the logger
    /// name is "VelnoLin.Tools.Extensions.Communication.WcfProxy.WcfClientProxy`1&lt;IExample&gt;".
    /// </summary>
    private ILogger CreateLogger<T>() where T : class => _loggerService.GetLogger($"{typeof(WcfClientProxy<T>).Namespace}.{typeof(WcfClientProxy<T>).Name}<{typeof(T).Name}>");
}
