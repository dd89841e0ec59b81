/*
 * Registers a concrete class in a Unity container so the container builds it on resolve, and maps
 * each service type to that class. The base registration's flags choose the lifetime. The
 * singleton, per-request and scoped branches each register the class itself first, then every
 * service type. Appended service types get a unique GUID name, so several classes can sit under
 * one type without replacing its default. Dump puts the class's full name in front of the base
 * description.
 */
namespace VelnoLin.Tools.Extensions.Container
{
    using Microsoft.Practices.Unity;
    using System;

    internal class TypeComponentRegistration : ComponentRegistrationBase
    {
        private Type instanceType;

        public TypeComponentRegistration(Type type)
        {
            this.InstanceType = type;
        }

        public Type InstanceType
        {
            get
            {
                return this.instanceType;
            }

            private set
            {
                this.instanceType = value;
            }
        }

        public override void Apply(IUnityContainer container)
        {
            if (this.IsSingleton)
            {
                // Each registration below gives the concrete type (and name) a new singleton manager:
                // the class and its unnamed service mappings share one instance; a mapping appended
                // under a new name has its own.
                container.RegisterType(this.InstanceType, new ContainerControlledLifetimeManager());

                foreach (var type in this.ServiceTypes)
                {
                    if (type.AppendToExisting)
                    {
                        container.RegisterType(type.Type, this.InstanceType, System.Guid.NewGuid().ToString(), new ContainerControlledLifetimeManager());
                    }
                    else
                    {
                        container.RegisterType(type.Type, this.InstanceType, new ContainerControlledLifetimeManager());
                    }
                }
            }
            else if (this.IsPerRequest)
            {
                // Passing no lifetime manager gives Unity's default transient behaviour, so every
                // resolve builds a new object.
                container.RegisterType(this.InstanceType);

                foreach (var type in this.ServiceTypes)
                {
                    if (type.AppendToExisting)
                    {
                        container.RegisterType(type.Type, this.InstanceType, System.Guid.NewGuid().ToString());
                    }
                    else
                    {
                        container.RegisterType(type.Type, this.InstanceType);
                    }
                }
            }
            else if (this.IsScoped)
            {
                // A hierarchical lifetime keeps one instance per container, so each child
                // container builds its own.
                container.RegisterType(this.InstanceType, new HierarchicalLifetimeManager());

                foreach (var type in this.ServiceTypes)
                {
                    if (type.AppendToExisting)
                    {
                        container.RegisterType(type.Type, this.InstanceType, System.Guid.NewGuid().ToString(), new HierarchicalLifetimeManager());
                    }
                    else
                    {
                        container.RegisterType(type.Type, this.InstanceType, new HierarchicalLifetimeManager());
                    }
                }
            }
            else
            {
                // A lifetime that is unset or unknown throws here instead of registering nothing.
                throw new NotImplementedException();
            }
        }

        public override string Dump()
        {
            // Returns the class's full name, then a comma and a space, then the base class's own
            // description.
            return this.InstanceType.FullName + ", " + base.Dump();
        }
    }
}
