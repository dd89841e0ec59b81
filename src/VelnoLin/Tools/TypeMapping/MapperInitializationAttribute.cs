using System;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// This attribute marks the initialization method of a GeneratorTable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class MapperInitializationAttribute : Attribute { }
}
