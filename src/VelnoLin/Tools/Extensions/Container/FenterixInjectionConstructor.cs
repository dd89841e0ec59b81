/*
 * Wraps a Unity InjectionConstructor: the given values go through ToInjectionParameterValues, and
 * the result is stored in the inherited InjectionMember property.
 */
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container.Extensions;

namespace VelnoLin.Tools.Extensions.Container
{
    public sealed class FenterixInjectionConstructor : FenterixInjectionMember
    {
        public FenterixInjectionConstructor(params object[] parameterValues)
        {
            InjectionMember = new InjectionConstructor(parameterValues.ToInjectionParameterValues());
        }
    }
}
