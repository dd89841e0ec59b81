/*
 * Each registration method returns an IComponentRegistration, so callers can chain lifetime or
 * role settings onto the registration they just made.
 */
namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using System;

    public interface IContainerConfiguration
    {
        IComponentRegistration RegisterSingletonInstance(object instance);

        IComponentRegistration RegisterType<T>();

        IComponentRegistration RegisterType(Type type);

        IComponentRegistration Register<T>(Func<T> factory);
    }
}
