using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged for the property named by its argument, so that
    /// code analysis treats its callers as notifying. It does nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute() { }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
}
