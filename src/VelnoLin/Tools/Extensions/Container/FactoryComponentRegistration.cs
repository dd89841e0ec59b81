/*
 * Turns a factory delegate into Unity registrations: Apply builds one FactoryScope from the
 * factory and the singleton flag, then registers the concrete type and each service type with its
 * own FactoryLifetimeManager, all reading from that one scope. Scoped registrations are rejected
 * before anything is registered.
 */
using System;
using Microsoft.Practices.Unity;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    ///     Registers a type with its associated factory.
    /// </summary>
    internal class FactoryComponentRegistration : ComponentRegistrationBase
    {
        private readonly Func<object> _factory;
        private readonly Type _type;

        public FactoryComponentRegistration(Func<object> factory, Type type)
        {
            _factory = factory;
            _type = type;
        }

        public override void Apply(IUnityContainer container)
        {
            FactoryScope scope;

            if (IsScoped)
            {
                // Throwing before the scope is built leaves the container with no partial
                // registration from this component.
                throw new NotSupportedException("Scoped registrations are not supported using factories.");
            }

            scope = new FactoryScope(_factory, IsSingleton);

            container.RegisterType(_type, _type,
                new FactoryLifetimeManager(scope));

            using (var enumerator = ServiceTypes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var serv = enumerator.Current;
                    if (serv.AppendToExisting)
                    {
                        // A new GUID name makes this a named registration, so it adds to earlier
                        // registrations of the service type instead of replacing its default one.
                        container.RegisterType(serv.Type, Guid.NewGuid().ToString(),
                            new FactoryLifetimeManager(scope));
                    }
                    else
                    {
                        container.RegisterType(serv.Type,
                            new FactoryLifetimeManager(scope));
                    }
                }
            }
        }

        public override string Dump()
        {
            return _type.FullName + ", " + base.Dump();
        }
    }
}
