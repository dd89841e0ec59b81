/*
 * Holds the Unity parameter value, which stays null until a subclass constructor assigns it.
 */
using Microsoft.Practices.Unity;

namespace VelnoLin.Tools.Extensions.Container
{
    public class FenterixInjectionParamterValue
    {
        protected internal InjectionParameterValue InjectionParameterValue { get; set; } = null;
    }
}
