using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools;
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
        internal class ProbingResult : IModuleProbingResult
        {
            public List<MismatchingModule> Mismatching { get; } = new List<MismatchingModule>();

            public void AddWrongVersionedModule(MismatchingModule module) => Mismatching.Add(module);

            public IReadOnlyCollection<MismatchingModule> WrongVersionedModules => Mismatching;
        }

        /// <summary>
        /// The catalog over a modules folder that holds a copy of the given assembly, as a program's "Modules" folder
        /// holds the module assemblies beside (not in) the program's own folder.
        /// </summary>
        private static List<string> ModuleNames(Assembly assembly, ModuleExecutionContext role, Action<ModuleFilter> filter = null)
        {
            var moduleFolder = Path.Combine(Path.GetTempPath(), "FenterixModules", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(moduleFolder);
            try
            {
                File.Copy(assembly.Location, Path.Combine(moduleFolder, Path.GetFileName(assembly.Location)));
                var moduleFilter = ModuleFilter.CreateAndConfigureBySection();
                filter?.Invoke(moduleFilter);
                var catalog = new FenterixDirectoryModuleCatalog(moduleFolder, Path.GetFileName(assembly.Location), role, LoggerService.GetInstance().GetLogger(typeof(ModuleCatalogTests)), new ProbingResult(), moduleFilter, null);
                return catalog.Modules.Select(module => module.ModuleName).ToList();
            }
            finally
            {
                Directory.Delete(moduleFolder, true);
            }
        }

        [Fact]
        public void TheCatalogFindsTheModulesOfTheLibraryForItsRole()
        {
            var library = typeof(FenterixModuleAttribute).Assembly;
            // Types built on WPF do not load under Mono; modules are not among them.
            var modules = (from type in library.GetLoadableTypes()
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
