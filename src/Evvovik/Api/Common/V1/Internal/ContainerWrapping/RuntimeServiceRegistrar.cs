using System;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V1.Internal.ContainerWrapping
{
    internal class RuntimeServiceRegistrar : IRuntimeServiceRegistrar
    {
        private readonly Func<ServiceRegistrar> _serviceRegistrarFactory;

        public RuntimeServiceRegistrar(Func<ServiceRegistrar> serviceRegistrarFactory)
        {
            _serviceRegistrarFactory = serviceRegistrarFactory;
        }

        /// <summary>
        /// Each call starts a fresh registrar, so registrations are applied only after the delegate
        /// returns, and nothing is applied if it throws.
        /// </summary>
        public void UpdateRegistrations(Action<IServiceRegistrar> registrationDelegate)
        {
            var serviceRegistrar = _serviceRegistrarFactory();
            registrationDelegate(serviceRegistrar);
            serviceRegistrar.Apply();
        }
    }
}
