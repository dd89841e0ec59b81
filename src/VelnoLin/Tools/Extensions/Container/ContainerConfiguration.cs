/*
 * Keeps a single component registration, made by whichever Register method is called last, and
 * forwards Apply and Dump to it. Each Register call replaces the stored registration, so only the
 * most recent one reaches the container.
 */
using System;
using System.Linq;
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Represents a container configuration.
    /// </summary>
    public class ContainerConfiguration : IContainerConfiguration
    {
        private ComponentRegistrationBase _componentRegistration;

        /// <inheritdoc />
        public IComponentRegistration RegisterSingletonInstance(object instance)
        {
            _componentRegistration = new InstanceComponentRegistration(instance);

            return _componentRegistration;
        }

        /// <inheritdoc />
        public IComponentRegistration RegisterType<T>()
        {
            return RegisterType(typeof(T));
        }

        /// <inheritdoc />
        public IComponentRegistration Register<T>(Func<T> factory)
        {
            // The lambda wraps the typed factory as a Func<object>, and typeof(T) is passed
            // alongside so the registration still knows the declared type.
            var factoryScope = new FactoryComponentRegistration(() => factory(), typeof(T));

            _componentRegistration = factoryScope;

            return _componentRegistration;
        }

        /// <inheritdoc />
        public IComponentRegistration RegisterType(Type type)
        {
            _componentRegistration = new TypeComponentRegistration(type);

            return _componentRegistration;
        }

        /// <inheritdoc />
        public void Apply(IUnityContainer container)
        {
            // With no Register call made, Apply leaves the container untouched.
            if (_componentRegistration == null)
            {
                return;
            }

            _componentRegistration.Apply(container);
        }

        /// <summary>
        /// Unlike Apply, this reads the stored registration without a null check, so a Register
        /// call must come first.
        /// </summary>
        public string Dump() => string.Join(", ", _componentRegistration.ServiceTypes.Select(st => st.Type.FullName));
    }
}
