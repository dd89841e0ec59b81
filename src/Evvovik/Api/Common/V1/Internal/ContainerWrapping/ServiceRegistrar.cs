using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V1.Internal.ContainerWrapping
{
    /// <summary>
    /// Collects one container configuration per registration and applies them to the container only
    /// when Apply is called.
    /// </summary>
    internal class ServiceRegistrar : IServiceRegistrar
    {
        private readonly IFenterixContainer _container;
        private readonly List<ContainerConfiguration> _containerConfigurations = new List<ContainerConfiguration>();

        public ServiceRegistrar(IFenterixContainer container)
        {
            _container = container;
        }

        public IComponentRegistration RegisterSingletonInstance(object instance)
        {
            return new ComponentRegistrationWrapper(CreateContainerConfiguration().RegisterSingletonInstance(instance));
        }

        public IComponentRegistration RegisterType<T>()
        {
            return new ComponentRegistrationWrapper(CreateContainerConfiguration().RegisterType<T>());
        }

        public IComponentRegistration RegisterType(Type t)
        {
            return new ComponentRegistrationWrapper(CreateContainerConfiguration().RegisterType(t));
        }

        public IComponentRegistration Register<T>(Func<T> factory)
        {
            return new ComponentRegistrationWrapper(CreateContainerConfiguration().Register(factory));
        }

        public void Apply()
        {
            // Configurations are applied in the order they were registered.
            foreach (var containerConfiguration in _containerConfigurations)
            {
                _container.Apply(containerConfiguration);
            }
        }

        private ContainerConfiguration CreateContainerConfiguration()
        {
            var containerConfiguration = new ContainerConfiguration();
            _containerConfigurations.Add(containerConfiguration);

            return containerConfiguration;
        }
    }
}
