/*
 * A singleton lifetime manager that reads its value before each store, so the synchronized set
 * runs after the base class's get.
 */
namespace VelnoLin.Tools.Extensions.Container
{
    using Microsoft.Practices.Unity;

    public class SynchronizedLockExceptionHackLifeTimeManager : ContainerControlledLifetimeManager
    {
        protected override void SynchronizedSetValue(object newValue)
        {
            this.GetValue();
            base.SynchronizedSetValue(newValue);
        }

    }
}
