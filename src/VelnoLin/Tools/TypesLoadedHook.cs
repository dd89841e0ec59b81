using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Hands the types of the assemblies of this application domain to a callback: those loaded already, and
    /// those of every assembly loaded later.
    /// </summary>
    public static class TypesLoadedHook
    {
        /// <param name="typesLoaded">Called once an assembly with the types that it holds.</param>
        /// <param name="includeLoadedAssemblies">Whether the assemblies loaded already are handed over now.</param>
        /// <param name="includeFutureAssemblies">Whether each assembly loaded from now on is handed over.</param>
        /// <param name="assemblyFilter">Which assemblies to hand over; null for all.</param>
        public static void Start(Action<IEnumerable<Type>> typesLoaded, bool includeLoadedAssemblies,
            bool includeFutureAssemblies, Func<Assembly, bool> assemblyFilter)
        {
            var filter = assemblyFilter ?? (assembly => true);

            // The handler is attached before the loaded assemblies are listed, so that none loaded in between is
            // missed.
            if (includeFutureAssemblies)
            {
                AppDomain.CurrentDomain.AssemblyLoad += (sender, args) =>
                {
                    if (filter(args.LoadedAssembly))
                        typesLoaded(GetLoadableTypes(args.LoadedAssembly));
                };
            }

            if (includeLoadedAssemblies)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(filter))
                    typesLoaded(GetLoadableTypes(assembly));
            }
        }

        /// <summary>
        /// The types of the assembly that can be loaded here.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // The types whose base or member types cannot be loaded are left out; the others are handed over.
                return exception.Types.Where(type => type != null).ToList();
            }
        }
    }
}
