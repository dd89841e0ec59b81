using System;

namespace VelnoLin.Infrastructure.Core.Annotations.Validation
{
    /// <summary>
    /// Marks a parameter, property or return value that must not be null; the code checks it with
    /// an assertion where it matters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue | AttributeTargets.Method)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
