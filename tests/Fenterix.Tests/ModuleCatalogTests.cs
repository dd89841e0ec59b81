using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    [FenterixModule(ModuleName = "Test.ClientAndStandalone")]
    public class ClientAndStandaloneTestModule
    {
    }

    [FenterixModule(ModuleName = "Test.Server", IncludeInRoles = "Server")]
    public class ServerTestModule
    {
    }

    [FenterixModule(ModuleName = "Test.Abstract")]
    public abstract class AbstractTestModule
    {
    }

    public class ModuleCatalogTests
    {
        private class ProbingResult : IModuleProbingResult
        {
            public List<MismatchingModule> Mismatching { get; } = new List<MismatchingModule>();

            public void AddWrongVersionedModule(MismatchingModule module) => Mismatching.Add(module);

            public IReadOnlyCollection<MismatchingModule> WrongVersionedModules => Mismatching;
        }

        /// <summary>
        /// The catalog over the folder of the given assembly (the test runner may copy each assembly to a folder of its own).
        /// </summary>
        private static List<string> ModuleNames(Assembly assembly, ModuleExecutionContext role, Action<ModuleFilter> filter = null)
        {
            var moduleFilter = ModuleFilter.CreateAndConfigureBySection();
            filter?.Invoke(moduleFilter);
            var catalog = new FenterixDirectoryModuleCatalog(Path.GetDirectoryName(assembly.Location), Path.GetFileName(assembly.Location), role, LoggerService.GetInstance().GetLogger(typeof(ModuleCatalogTests)), new ProbingResult(), moduleFilter, null);
            return catalog.Modules.Select(module => module.ModuleName).ToList();
        }

        [Fact]
        public void TheCatalogFindsTheModulesOfTheLibraryForItsRole()
        {
            var library = typeof(FenterixModuleAttribute).Assembly;
            Type[] types;
            try
            {
                types = library.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types built on WPF do not load under Mono; modules are not among them.
                types = e.Types.Where(type => type != null).ToArray();
            }

            var modules = (from type in types
                           where !type.IsAbstract
                           let attribute = ModuleAttributeOf(type)
                           where attribute != null
                           let roles = attribute.IncludeInRoles?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                           select new { Name = attribute.ModuleName ?? type.Name, ForClient = roles == null || roles.Length == 0 || roles.Contains("Client") })
                .ToList();

            var clientModules = ModuleNames(library, ModuleExecutionContext.Client);

            Assert.Subset(new HashSet<string>(clientModules), new HashSet<string>(modules.Where(m => m.ForClient).Select(m => m.Name)));
            Assert.Empty(clientModules.Intersect(modules.Where(m => !m.ForClient).Select(m => m.Name)));
        }

        private static FenterixModuleAttribute ModuleAttributeOf(Type type)
        {
            try
            {
                return (FenterixModuleAttribute)Attribute.GetCustomAttribute(type, typeof(FenterixModuleAttribute));
            }
            catch (System.IO.FileNotFoundException)
            {
                // Other attributes of a WPF type do not load under Mono; the catalog reads them with Cecil instead.
                return null;
            }
        }

        [Fact]
        public void RolesAndNameFiltersDecideWhichModulesAreLoaded()
        {
            var tests = typeof(ModuleCatalogTests).Assembly;

            Assert.Equal(new[] { "Test.ClientAndStandalone" }, ModuleNames(tests, ModuleExecutionContext.Standalone));
            Assert.Equal(new[] { "Test.Server" }, ModuleNames(tests, ModuleExecutionContext.Server));
            Assert.Empty(ModuleNames(tests, ModuleExecutionContext.Client, f => f.ExcludeModules(new[] { "Test.ClientAndStandalone" })));
            Assert.Empty(ModuleNames(tests, ModuleExecutionContext.Server, f => f.IncludeModules(new[] { "Test.ClientAndStandalone" })));
        }
    }
}
