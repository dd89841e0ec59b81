using System;
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    public sealed class FenterixInjectionFactory : FenterixInjectionMember
    {
        public FenterixInjectionFactory(Func<IFenterixContainer, object> factoryFunc)
        {
            // Each call wraps Unity's container in a new FenterixContainer, so the factory only sees
            // the application's abstraction.
            InjectionMember = new InjectionFactory(container => factoryFunc(new FenterixContainer(container)));
        }

        public FenterixInjectionFactory(Func<IFenterixContainer, Type, string, object> factoryFunc)
        {
            // Unity's requested type and registration name pass through unchanged.
            InjectionMember = new InjectionFactory((container, resultType, name) => factoryFunc(new FenterixContainer(container), resultType, name));
        }
    }
}
