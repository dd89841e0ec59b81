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
        AssemblyFullName,

        /// <summary>
        /// The type finder keeps only the types that the scanned assemblies declare themselves
        /// </summary>
        DeclaredTypesOnly,

        /// <summary>
        /// The type finder scans the assemblies whose file names match the search pattern
        /// </summary>
        AssemblyNamePattern
    }
}
