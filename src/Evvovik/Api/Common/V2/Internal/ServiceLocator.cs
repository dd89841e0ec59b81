/*
 * Adapts the container to IServiceLocator so stubs can resolve services through Resolve<T>, which
 * passes each request straight to the container.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V2.Internal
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
