/*
 * Registers one ready-made object in a Unity container under its own runtime type and under each
 * of its service types. The base registration's flags choose the lifetime. Apply handles singleton
 * and scoped lifetimes and throws for any other setting.
 */
namespace VelnoLin.Tools.Extensions.Container
{
    using Microsoft.Practices.Unity;

    internal class InstanceComponentRegistration : ComponentRegistrationBase
    {
        private object instance;

        public InstanceComponentRegistration(object instance)
        {
            this.Instance = instance;
            this.Singleton();
        }

        public object Instance
        {
            get
            {
                return this.instance;
            }

            private set
            {
                this.instance = value;
            }
        }

        public override void Apply(IUnityContainer container)
        {
            if (this.IsSingleton)
            {
                // Instance must not be null, since its runtime type is the registration key. This
                // manager and the ones in the loop below are separate managers that all hold the
                // same object.
                container.RegisterInstance(this.Instance.GetType(), this.Instance, new SynchronizedLockExceptionHackLifeTimeManager());

                foreach (var type in this.ServiceTypes)
                {
                    if (type.AppendToExisting)
                    {
                        // A fresh GUID name makes each appended mapping distinct, so it adds to
                        // the named entries for the type instead of replacing the unnamed default.
                        container.RegisterInstance(type.Type, System.Guid.NewGuid().ToString(), this.Instance, new ContainerControlledLifetimeManager());
                    }
                    else
                    {
                        container.RegisterInstance(type.Type, this.Instance, new ContainerControlledLifetimeManager());
                    }
                }
            }
            else if (this.IsScoped)
            {
                container.RegisterInstance(this.Instance.GetType(), this.Instance, new HierarchicalLifetimeManager());

                foreach (var type in this.ServiceTypes)
                {
                    if (type.AppendToExisting)
                    {
                        throw new System.Exception("Cannot register a named, scoped instance.");
                    }
                    else
                    {
                        container.RegisterInstance(type.Type, this.Instance, new HierarchicalLifetimeManager());
                    }
                }
            }
            else
            {
                // Any lifetime other than singleton or scoped throws, including per-request,
                // because a single fixed object is all this registration has.
                throw new System.Exception();
            }
        }
    }
}
