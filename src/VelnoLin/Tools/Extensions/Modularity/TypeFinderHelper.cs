using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Cecil;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Finds types in the assemblies of a folder by reading their metadata with Mono.Cecil, so that no assembly is
    /// loaded into the AppDomain until a found type is asked for with <see cref="LoadedTypeDefinition.LoadReflectedType"/>.
    /// Types are matched by full name, so an attribute or base type compiled against another version still matches.
    /// </summary>
    public static class TypeFinderHelper
    {
        /// <summary>
        /// The types of the matching assemblies that derive from or implement <paramref name="baseType"/>, as far as the
        /// folder's assemblies tell.
        /// </summary>
        public static IEnumerable<LoadedTypeDefinition> FindReflectedTypes(DirectoryInfo directory, bool recursive, string searchPattern, Type baseType)
        {
            return ReadTypes(directory, recursive, searchPattern)
                .Where(type => type.TypeDefinition.FullName != baseType.FullName && DerivesFrom(type.TypeDefinition, baseType.FullName))
                .ToList();
        }

        /// <summary>
        /// The form that names how the assemblies are matched. The finder always reads the assemblies whose file names
        /// match the pattern and keeps the types they declare, which is what <see cref="AssemblyMatchMode.DeclaredTypesOnly"/>
        /// and <see cref="AssemblyMatchMode.AssemblyNamePattern"/> ask for; types are compared by full name in every mode.
        /// </summary>
        public static IEnumerable<LoadedTypeDefinition> FindReflectedTypes(DirectoryInfo directory, bool recursive, string searchPattern, Type baseType, AssemblyMatchMode matchMode)
        {
            return FindReflectedTypes(directory, recursive, searchPattern, baseType);
        }

        /// <summary>
        /// The types of the matching assemblies that carry an attribute of the full name of <paramref name="attributeType"/>.
        /// </summary>
        public static IEnumerable<TypeWithAttributeSearchResult> FindReflectedTypesWithAttribute(DirectoryInfo directory, bool recursive, string searchPattern, Type attributeType)
        {
            return (from type in ReadTypes(directory, recursive, searchPattern)
                    from attribute in type.TypeDefinition.CustomAttributes
                    where attribute.AttributeType.FullName == attributeType.FullName
                    select new TypeWithAttributeSearchResult(type, attribute))
                .ToList();
        }

        private static IEnumerable<LoadedTypeDefinition> ReadTypes(DirectoryInfo directory, bool recursive, string searchPattern)
        {
            if (!directory.Exists)
            {
                yield break;
            }

            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(directory.FullName);

            foreach (var file in directory.GetFiles(searchPattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                AssemblyDefinition assembly;
                try
                {
                    assembly = AssemblyDefinition.ReadAssembly(file.FullName, new ReaderParameters { AssemblyResolver = resolver });
                }
                catch (BadImageFormatException)
                {
                    // A native DLL beside the assemblies holds no types.
                    continue;
                }

                var loadedAssembly = new LoadedAssemblyDefinition(file.FullName, assembly);
                foreach (var type in assembly.Modules.SelectMany(module => module.Types).SelectMany(WithNestedTypes))
                {
                    yield return new LoadedTypeDefinition(loadedAssembly, type);
                }
            }
        }

        private static IEnumerable<TypeDefinition> WithNestedTypes(TypeDefinition type) =>
            new[] { type }.Concat(type.NestedTypes.SelectMany(WithNestedTypes));

        private static bool DerivesFrom(TypeDefinition type, string baseTypeFullName)
        {
            for (var current = type; current != null; current = Resolve(current.BaseType))
            {
                if (current.FullName == baseTypeFullName || current.Interfaces.Any(i => Implements(i, baseTypeFullName)))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool Implements(TypeReference interfaceType, string baseTypeFullName)
        {
            if (interfaceType.FullName == baseTypeFullName)
            {
                return true;
            }

            var definition = Resolve(interfaceType);
            return definition != null && definition.Interfaces.Any(i => Implements(i, baseTypeFullName));
        }

        /// <summary>
        /// Null where the defining assembly is not found, so the search stops there.
        /// </summary>
        private static TypeDefinition Resolve(TypeReference type)
        {
            if (type == null)
            {
                return null;
            }

            try
            {
                return type.Resolve();
            }
            catch (AssemblyResolutionException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// An assembly read by <see cref="TypeFinderHelper"/>, with the file it was read from.
    /// </summary>
    public class LoadedAssemblyDefinition
    {
        internal LoadedAssemblyDefinition(string fileName, AssemblyDefinition assemblyDefinition)
        {
            FileName = fileName;
            AssemblyDefinition = assemblyDefinition;
        }

        public string FileName { get; }

        public AssemblyDefinition AssemblyDefinition { get; }
    }

    /// <summary>
    /// A type found by <see cref="TypeFinderHelper"/>, read but not loaded.
    /// </summary>
    public class LoadedTypeDefinition
    {
        internal LoadedTypeDefinition(LoadedAssemblyDefinition assembly, TypeDefinition typeDefinition)
        {
            Assembly = assembly;
            TypeDefinition = typeDefinition;
        }

        public LoadedAssemblyDefinition Assembly { get; }

        public TypeDefinition TypeDefinition { get; }

        /// <summary>
        /// Loads the assembly from its file (or takes it where it is loaded already) and returns the type.
        /// </summary>
        public Type LoadReflectedType()
        {
            var assembly = System.Reflection.Assembly.LoadFrom(Assembly.FileName);
            return assembly.GetType(TypeDefinition.FullName.Replace('/', '+'), true);
        }
    }

    /// <summary>
    /// A type found by <see cref="TypeFinderHelper.FindReflectedTypesWithAttribute"/> and the attribute that matched,
    /// with the name of the assembly that the attribute was compiled against.
    /// </summary>
    public class TypeWithAttributeSearchResult
    {
        internal TypeWithAttributeSearchResult(LoadedTypeDefinition typeDefinition, CustomAttribute matchAttribute)
        {
            TypeDefinition = typeDefinition;
            MatchAttribute = matchAttribute;
            AttributeFullQualifiedName = matchAttribute.AttributeType.AssemblyQualifiedName();
            MatchAttributeAssemblyName = LoadedAssemblyName.Parse(matchAttribute.AttributeType.AssemblyName());
        }

        public LoadedTypeDefinition TypeDefinition { get; }

        public CustomAttribute MatchAttribute { get; }

        public string AttributeFullQualifiedName { get; }

        public LoadedAssemblyName MatchAttributeAssemblyName { get; }
    }
}
