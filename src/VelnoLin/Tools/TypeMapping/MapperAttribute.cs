using System;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// place this attribute on a property to mark it:
    /// * either as a default map of a type,
    /// * or as normal map.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class MapperAttribute : Attribute { }
}
