/*
 * Extension methods on the container that wire up WCF services. The client variants register a
 * factory that builds a proxy from an endpoint computed at registration time. The host variants
 * register the implementation, then give the host registrar a delegate that resolves it. A null
 * metadata argument becomes a new default ServiceMetadata in every method. WcfClientProxyGenerator
 * and IServiceHostRegistrar must already be resolvable from the container.
 */
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.WcfProxy;

namespace VelnoLin.Tools.Extensions.Container.Contracts.Extensions
{
  public static class WcfContainerExtensions
  {
    public static void RegisterClientProxy<TService>(this IFenterixContainer container, string relativeServiceEndpoint, ServiceMetadata<TService> metadata = null) where TService : class
    {
      var serviceEndpoint = ServiceEndpointFactory.CreateServiceEndpoint<TService>(relativeServiceEndpoint);

      // The generator is resolved inside the lambda, so only when TService is resolved, not during
      // this call.
      container.Fluent(c => c.Register<TService>(() =>
              container.Resolve<WcfClientProxyGenerator>().Create<TService>(metadata ?? new ServiceMetadata<TService>(), serviceEndpoint))
          .Singleton().SetRole<TService>());
    }

    public static void RegisterStreamingClientProxy<TService>(this IFenterixContainer container, string relativeServiceEndpoint, ServiceMetadata<TService> metadata = null) where TService : class
    {
      var serviceEndpoint = ServiceEndpointFactory.CreateStreamingServiceEndpoint<TService>(relativeServiceEndpoint);

      // The proxy receives both the streaming and the buffered endpoint that the factory above
      // created together.
      container.Fluent(c => c.Register<TService>(() =>
              container.Resolve<WcfClientProxyGenerator>().Create<TService>(metadata ?? new ServiceMetadata<TService>(), serviceEndpoint.StreamingServiceEndpoint, serviceEndpoint.BufferedServiceEndpoint))
          .Singleton().SetRole<TService>());
    }

    public static void RegisterHost<TContract, TService>(this IFenterixContainer container, string relativeAddress, ServiceMetadata<TContract> metadata = null) where TContract : class where TService : TContract
    {
      // Registered before the host so that the delegate passed next can resolve TContract to
      // TService.
      container.RegisterSingletonInstance<TContract, TService>();
      container.Resolve<IServiceHostRegistrar>().RegisterHost<TContract>(container.Resolve<TContract>, relativeAddress, metadata ?? new ServiceMetadata<TContract>());
    }

    public static void RegisterStreamingHost<TContract, TService>(this IFenterixContainer container, string relativeAddress, ServiceMetadata<TContract> metadata = null) where TContract : class where TService : TContract
    {
      container.RegisterSingletonInstance<TContract, TService>();
      // container.Resolve<TContract> is passed as a method group, which leaves resolving the
      // service to the registrar.
      container.Resolve<IServiceHostRegistrar>().RegisterStreamingHost(container.Resolve<TContract>, relativeAddress, metadata ?? new ServiceMetadata<TContract>());
    }
  }
}
