/*
 * Adapts the container to IServiceLocator by forwarding each Resolve<T> call directly to the
 * wrapped container.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V1.Internal
{
    internal class ServiceLocator : IServiceLocator
    {
        private readonly IFenterixContainer _container;

        public ServiceLocator(IFenterixContainer container)
        {
            _container = container;
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
