using Mono.Cecil;

namespace VelnoLin.Tools.Extensions.Modularity
{
    internal static class Extensions
    {
        /// <summary>
        /// Get type string with Assembly qualified name
        /// </summary>
        public static string AssemblyQualifiedName(this TypeReference typeReference)
        {
            return typeReference.FullName + ", " + typeReference.AssemblyName();
        }

        /// <summary>
        /// Get Assembly name from type is it a type from assembly
        /// </summary>
        public static string AssemblyName(this TypeReference typeReference)
        {
            // A type referenced from another assembly has its scope as that assembly's name.
            // Otherwise the type's own module assembly is used.
            if (typeReference.Scope is AssemblyNameReference reference)
            {
                return reference.FullName;
            }

            return typeReference.Module.Assembly.FullName;
        }
    }
}
