using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Annotations
{
    /// <summary>
    /// Marks an element whose value may be null, for code analysis. It does nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field |
                    AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    [System.Diagnostics.Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
