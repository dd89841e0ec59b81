/*
 * Holds one component's lifetime choice and the list of service types it is exposed as, built
 * through chained calls that each return the same registration. Singleton, PerRequest and Scoped
 * each set one of three flags and clear the other two, so the last lifetime call wins. The role
 * methods record a service type with an append flag and a collection key. Subclasses supply Apply
 * to hand this state to a Unity container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    internal abstract class ComponentRegistrationBase : IComponentRegistration
    {
        private readonly List<ServiceType> _serviceTypes;

        protected ComponentRegistrationBase()
        {
            _serviceTypes = new List<ServiceType>();

            // Calling PerRequest here makes per-request the lifetime of any registration on which
            // no lifetime method is chained.
            PerRequest();
        }

        /// <inheritdoc />
        public IEnumerable<ServiceType> ServiceTypes => _serviceTypes.ToList();

        /// <summary>
        /// Determines whether this is a singleton.
        /// </summary>
        internal bool IsSingleton { get; private set; }

        /// <summary>
        /// Determines whether this is a scoped object.
        /// </summary>
        internal bool IsScoped { get; private set; }

        /// <summary>
        /// Determines whether this is created per request.
        /// </summary>
        internal bool IsPerRequest { get; private set; }

        /// <inheritdoc />
        public IComponentRegistration Singleton()
        {
            IsSingleton = true;
            IsScoped = false;
            IsPerRequest = false;

            return this;
        }

        /// <inheritdoc />
        public IComponentRegistration PerRequest()
        {
            IsSingleton = false;
            IsScoped = false;
            IsPerRequest = true;

            return this;
        }

        /// <inheritdoc />
        public IComponentRegistration Scoped()
        {
            IsSingleton = false;
            IsScoped = true;
            IsPerRequest = false;

            return this;
        }

        /// <inheritdoc />
        public IComponentRegistration SetRole<T>()
        {
            // Each call draws a new random key, so two SetRole calls never share a collection key.
            this.RegisterRole<T>(false, Guid.NewGuid().ToString());

            return this;
        }

        /// <inheritdoc />
        public IComponentRegistration AddToRoles<T>()
        {
            this.RegisterRole<T>(true, Guid.NewGuid().ToString());

            return this;
        }

        /// <inheritdoc />
        public IComponentRegistration AddToRoles<T>(string collectionKey)
        {
            // The caller's key lets several registrations be grouped under one name, unlike the
            // other overload, which draws a fresh random key on each call.
            this.RegisterRole<T>(true, collectionKey);

            return this;
        }

        private void RegisterRole<T>(bool appendToExisting, string collectionKey)
        {
            // Only the first role call for a type is kept, and a later call for the same type
            // returns here with its flag and key ignored. For example, AddToRoles<IFoo>("a")
            // followed by SetRole<IFoo>() leaves one entry with key "a" and append true.
            if (_serviceTypes.Any(serviceType => serviceType.Type == typeof(T)))
            {
                return;
            }

            _serviceTypes.Add(new ServiceType(typeof(T), appendToExisting, collectionKey));
        }

        /// <inheritdoc />
        public abstract void Apply(IUnityContainer container);

        /// <summary>
        /// Joins full type names in the order the roles were added, such as "A.IFoo, A.IBar", and
        /// gives an empty string when no role was set.
        /// </summary>
        public virtual string Dump() => string.Join(", ", _serviceTypes.Select(st => st.Type.FullName));
    }
}
