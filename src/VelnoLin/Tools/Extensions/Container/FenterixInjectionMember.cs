/*
 * Base class holding a Unity InjectionMember, readable and settable only by subclasses or this
 * assembly.
 */
namespace VelnoLin.Tools.Extensions.Container
{
    public class FenterixInjectionMember
    {
        protected internal Microsoft.Practices.Unity.InjectionMember InjectionMember { get; set; }
    }
}
