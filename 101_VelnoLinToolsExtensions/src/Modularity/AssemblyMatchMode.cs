namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Selects which assembly name is compared when modules are instantiated and validated.
    /// </summary>
    public enum AssemblyMatchMode
    {
        /// <summary>
        /// AssemblyQualifiedName is used for module instantiation and validation
        /// </summary>
        AssemblyQualifiedName,

        /// <summary>
        /// AssemblyFullName is used for module instantiation and validation
        /// </summary>
        AssemblyFullName
    }
}
