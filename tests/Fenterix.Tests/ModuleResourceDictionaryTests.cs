using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Fenterix.Tests
{
    public class ModuleResourceDictionaryTests
    {
        // The first stage merges each module's dictionary from the library (FenterixModuleBase.InLibrary): a page that
        // the markup compiler put into Fenterix.g.resources as BAML, under its lower-case resource name.
        [Fact]
        public void EachModuleDictionaryIsABamlResourceOfTheLibrary()
        {
            var library = typeof(FenterixModuleBase).Assembly;
            var resources = LibraryResources();

            var modules = library.GetLoadableTypes().Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(FenterixModuleBase))
                && type.GetProperty(nameof(FenterixModuleBase.ModuleResourceDictionaryUri)).DeclaringType != typeof(FenterixModuleBase)).ToList();

            // The modules' URIs need the pack scheme.
            RegisterPackScheme();

            var missing = new List<string>();
            foreach (var type in modules)
            {
                // The field initializers that hold the URI run before the constructor's body, which may need services
                // (null here).
                var module = (FenterixModuleBase)FormatterServices.GetUninitializedObject(type);
                var constructor = type.GetConstructors()[0];
                try
                {
                    constructor.Invoke(module, new object[constructor.GetParameters().Length]);
                }
                catch (TargetInvocationException)
                {
                }

                var uri = FenterixModuleBase.InLibrary(module.ModuleResourceDictionaryUri).OriginalString;
                var name = uri.Substring(uri.IndexOf(";component/", StringComparison.Ordinal) + 11).ToLowerInvariant().Replace(".xaml", ".baml");
                if (!resources.Contains(name))
                    missing.Add(type.FullName + ": " + name);
            }

            // All fourteen modules that name one loaded here, none was dropped with the types that need WPF.
            Assert.Equal(14, modules.Count);
            Assert.Empty(missing);
        }

        /// <summary>
        /// Registers the pack scheme, as WPF does when it starts (System.IO.Packaging).
        /// </summary>
        internal static void RegisterPackScheme()
        {
            if (!UriParser.IsKnownScheme("pack"))
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
        }

        /// <summary>
        /// The names of the library's resources in Fenterix.g.resources.
        /// </summary>
        internal static HashSet<string> LibraryResources()
        {
            var resources = new HashSet<string>();
            using (var reader = new ResourceReader(typeof(FenterixModuleBase).Assembly.GetManifestResourceStream("Fenterix.g.resources")))
            {
                var entries = reader.GetEnumerator();
                while (entries.MoveNext())
                    resources.Add((string)entries.Key);
            }

            return resources;
        }
    }
}
