/*
 * Builds a Prism module catalog from the assemblies found under a folder next to this library.
 * Module types are found by reading attribute metadata through Mono.Cecil. The constructor stores
 * its settings, then rejects module folders that repeat the root's own library files, and then
 * loads the catalog. Loading probes types marked with FenterixModuleAttribute and reports or skips
 * those built against another major.minor.build of the attribute. It then turns each attribute's
 * named properties into a FenterixModuleInfo and filters the result by role and by the configured
 * include or exclude list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using Microsoft.Practices.Prism.Modularity;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Allows to register a complete directory of assemblies as modules specifically having an <see cref="FenterixModuleAttribute"/> in it (similar to <see cref="M:Microsoft.Practices.Prism.Modularity.DirectoryModuleCatalog.Load"/>)
    /// </summary>
    [SecurityPermission(SecurityAction.InheritanceDemand)]
    public class FenterixDirectoryModuleCatalog : ModuleCatalog
    {
        private readonly string _moduleSearchPattern;
        private readonly string _modulePath;
        private readonly ModuleExecutionContext _executionContextRole;
        private readonly ILogger _logger;
        private readonly IModuleProbingResult _moduleProbingResult;
        private readonly ModuleFilter _moduleFilter;
        private readonly bool? _loadOnDemand;

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        /// <param name="relativeModulePath">Relative path from the executable this occurs in to load located DLLs</param>
        /// <param name="moduleSearchPattern">Search pattern to filter DLLs in the path to load</param>
        /// <param name="executionContextRole">if not null: filter to activate only the given modules based on their IncludeInRoles property in FenterixModuleAttribute</param>
        /// <param name="logger">Logger to use</param>
        /// <param name="moduleProbingResult">Collector to report the probed modules to</param>
        /// <param name="moduleFilter">for explicit include (whitelist) or exclude (blacklist) filtering of modules to load it</param>
        /// <param name="loadOnDemand">if != null: overrides <see cref="FenterixModuleAttribute.OnDemand"/> for all modules loaded here. If null it will pick the value from the attribute</param>
        public FenterixDirectoryModuleCatalog(string relativeModulePath, string moduleSearchPattern, ModuleExecutionContext executionContextRole, ILogger logger, IModuleProbingResult moduleProbingResult, ModuleFilter moduleFilter, bool? loadOnDemand)
        {
            // The base folder is the location of the assembly holding this code, not the process's
            // working directory, so a relative path resolves the same way wherever the program is
            // started from.
            var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), relativeModulePath);

            // Every field is set before validation and loading because both of them read these
            // fields.
            _moduleSearchPattern = moduleSearchPattern;
            _modulePath = path;
            _executionContextRole = executionContextRole;
            _logger = logger;
            _moduleProbingResult = moduleProbingResult;
            _moduleFilter = moduleFilter;
            _loadOnDemand = loadOnDemand;
            
            // When the folder is missing, the constructor loads nothing and does not throw; a
            // later call to Load would reach InnerLoad and throw DirectoryNotFound there.
            if (Directory.Exists(path))
            {
                ValidateModuleDirectories();
                // Prism's ModuleCatalog.Load runs InnerLoad, which fills Items with the probed
                // modules.
                Load();
            }
        }

        /// <summary>
        /// Loads the <see cref="ModuleInfo"/>
        /// </summary>
        protected override void InnerLoad()
        {
            if (string.IsNullOrEmpty(_modulePath))
                throw new FenterixInvalidOperationException(ExceptionResources.ModulePathCannotBeNullOrEmpty);
            if (!Directory.Exists(_modulePath))
                throw new FenterixInvalidOperationException(String.Format(CultureInfo.CurrentCulture, ExceptionResources.DirectoryNotFound, _modulePath));

            IEnumerable<ModuleInfo> moduleInfos;
            using (Performance.Measure($"{nameof(FenterixDirectoryModuleCatalog)}.{(nameof(GetModuleInfos))}()"))
            {
                moduleInfos = GetModuleInfos(_modulePath, _moduleSearchPattern, _executionContextRole);
            }

            // The probed modules are added to any items the catalog already holds; nothing is
            // cleared first.
            Items.AddRange(moduleInfos);
        }


        private IEnumerable<ModuleInfo> GetModuleInfos(string path, string searchPattern, ModuleExecutionContext executionContextRole)
        {
            var info = new DirectoryInfo(path);
            Type attributeType = typeof(FenterixModuleAttribute);

            // The search includes subfolders, and it returns each type that carries the attribute
            // together with the attribute's assembly name and version.
            var allProbedModules = TypeFinderHelper.FindReflectedTypesWithAttribute(info, true, searchPattern, attributeType);
            // Versions are compared with the assembly that defines the attribute here, so a module
            // counts as current only if it was built against this same attribute assembly.
            var allowedVelnoLinVersion = LoadedAssemblyName.Parse(attributeType.Assembly.FullName).Version;

            // FenterixModuleAttributes with different major.minor.build version
            var mismatchingModules = allProbedModules.Where(module =>
                    module.MatchAttributeAssemblyName.Version.Major != allowedVelnoLinVersion.Major
                    || module.MatchAttributeAssemblyName.Version.Minor != allowedVelnoLinVersion.Minor
                    || module.MatchAttributeAssemblyName.Version.Build != allowedVelnoLinVersion.Build).ToList();
            
            // report found FenterixModuleAttributes with differing revision (major.minor.build match)
            var problematicModules = allProbedModules.Except(mismatchingModules).Where(module => module.MatchAttributeAssemblyName.Version.Revision != allowedVelnoLinVersion.Revision);
                
            foreach (TypeWithAttributeSearchResult module in problematicModules)
            {
                _logger.Debug("A module was detected that has an FenterixModuleAttribute compiled against a different version (revision). " +
                              $"\r\n\tCurrent FenterixModuleAttribute is: {attributeType.AssemblyQualifiedName}" +
                              $"\r\n\tFound FenterixModuleAttribute is:   {module.AttributeFullQualifiedName}" +
                              $"\r\n\tModule Assembly: {module.TypeDefinition.Assembly.FileName}");
            }

            foreach (TypeWithAttributeSearchResult module in mismatchingModules)
            {
                System.Version assemblyNameVersion = module.MatchAttributeAssemblyName.Version;

                // A module info is built here only to read the module name, so a malformed
                // IncludeInRoles value throws even for a module that will be skipped.
                _moduleProbingResult.AddWrongVersionedModule(new MismatchingModule(CreateModuleInfo(module, _loadOnDemand).ModuleName, $"{assemblyNameVersion.Major}.{assemblyNameVersion.Minor}.{assemblyNameVersion.Build}.{assemblyNameVersion.Revision}"));

                _logger.Warn($"A module was detected that has an FenterixModuleAttribute compiled against a wrong version. " +
                             $"\r\n\tCurrent FenterixModuleAttribute is: {attributeType.AssemblyQualifiedName}" +
                             $"\r\n\tFound FenterixModuleAttribute is: {module.AttributeFullQualifiedName}" +
                             $"\r\n\tModule Assembly: {module.TypeDefinition.Assembly.FileName}");
            }

            // Abstract module types are dropped. A module with an empty role list loads in every
            // role. Otherwise its list must contain the current role: with the default Client and
            // Standalone list, a module is not loaded in any other role.
            var loadedModules = allProbedModules.Except(mismatchingModules)
                        .Where(module => !module.TypeDefinition.TypeDefinition.IsAbstract)
                        .Select(module => CreateModuleInfo(module, _loadOnDemand))
                        .Where(moduleInfo => !moduleInfo.IncludeInRoles.Any()
                                            || moduleInfo.IncludeInRoles.Contains(executionContextRole));

            // The query above is deferred, so probing, building and filtering run only when one of
            // the ToList calls below materializes it.
            var config = _moduleFilter.GetConfiguration();
            switch(config.ModuleFilterMode)
            {
                case ModuleFilterMode.IncludeNamedModules:
                    // Name matching uses the resolved module name, which is the attribute's
                    // ModuleName if it is set and otherwise the type name.
                    loadedModules = loadedModules.Where(moduleInfo => config.ModuleNames.Contains(moduleInfo.ModuleName));
                    return loadedModules.ToList();

                case ModuleFilterMode.ExcludeNamedModules:
                    loadedModules  = loadedModules.Where(moduleInfo => !config.ModuleNames.Contains(moduleInfo.ModuleName));
                    return loadedModules.ToList();

                case ModuleFilterMode.IncludeAllProbedModules:
                    return loadedModules.ToList();

                default:
                    // A filter mode this switch does not handle stops loading instead of silently
                    // loading every module.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The argument is typed as object but must be a TypeWithAttributeSearchResult, since both
        /// casts below throw otherwise.
        /// </summary>
        private static FenterixModuleInfo CreateModuleInfo(object result, bool? loadOnDemand)
        {
            LoadedTypeDefinition loadedTypeDefinition = ((TypeWithAttributeSearchResult)result).TypeDefinition;
            string moduleName = ((Mono.Cecil.MemberReference)loadedTypeDefinition.TypeDefinition).Name;
            bool onDemand = false;
            // Defaults that apply when the attribute leaves a property unset: the type name,
            // WhenAvailable, the Client and Standalone roles, no dependencies, the largest int as
            // load order, and the legacy flag set.
            ModuleExecutionContext[] includeInRoles = new[] {ModuleExecutionContext.Client, ModuleExecutionContext.Standalone};
            Collection<string> dependsOn = new Collection<string>();
            Mono.Cecil.CustomAttribute matchAttribute = ((TypeWithAttributeSearchResult)result).MatchAttribute;
            int loadOrder = Int32.MaxValue;
            bool isLegacy = true;

            // Only named property arguments of the attribute are read, and any property not listed
            // below is ignored.
            foreach (Mono.Cecil.CustomAttributeNamedArgument property in matchAttribute.Properties)
            {
                switch (property.Name)
                {
                    case nameof(FenterixModuleAttribute.ModuleName):
                        moduleName = (string) property.Argument.Value;
                        break;
                    case nameof(FenterixModuleAttribute.OnDemand):
                        onDemand = (bool) property.Argument.Value;
                        break;
                    case nameof(FenterixModuleAttribute.IncludeInRoles):
                        // The roles arrive as one comma-separated string, for example
                        // "Client,Standalone". Empty pieces are dropped, so an empty string gives
                        // an empty array and the module loads in every role. Any name that is not
                        // a ModuleExecutionContext member throws.
                        includeInRoles = ((string) property.Argument.Value)
                            .Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries).Select(roleString =>
                            {
                                if(Enum.TryParse(roleString, out ModuleExecutionContext role))
                                {
                                    return role;
                                }
                                else
                                {
                                    throw new Exception($"The ModuleAttribute.IncludeInRoles value is wrong: {roleString}");
                                }
                            })
                            .ToArray();
                        break;
                    case nameof(FenterixModuleAttribute.DependsOn):
                        // Cecil stores an attribute string array as an array of
                        // CustomAttributeArgument, so each element's Value holds the actual
                        // string.
                        foreach (Mono.Cecil.CustomAttributeArgument value in (Mono.Cecil.CustomAttributeArgument[]) property.Argument.Value)
                        {
                            dependsOn.Add((string) value.Value);
                        }

                        break;
                    case nameof(FenterixModuleAttribute.LoadOrder):
                        loadOrder = (int) property.Argument.Value;
                        break;
                    case nameof(FenterixModuleAttribute.IsLegacy):
                        isLegacy = (bool) property.Argument.Value;
                        break;
                }
            }

            // This runs after the property loop, so an explicit constructor value always overrides
            // the attribute's OnDemand.
            if (loadOnDemand != null)
            {
                onDemand = (bool)loadOnDemand;
            }

            return new FenterixModuleInfo()
            {
                ModuleName = moduleName,
                ModuleType = Extensions.AssemblyQualifiedName(loadedTypeDefinition.TypeDefinition),
                InitializationMode = onDemand ? InitializationMode.OnDemand : InitializationMode.WhenAvailable,
                Ref = new Uri(loadedTypeDefinition.Assembly.FileName).AbsoluteUri, // we must use the codebase (AbsoluteUri) here: else the Ref property will not match loaded Assemblies
                IncludeInRoles = includeInRoles,
                DependsOn = dependsOn,
                LoadOrder = loadOrder,
                IsLegacy = isLegacy
            };
        }

        /// <summary>
        /// Throws when a library file with one of the two checked name prefixes sits both in the
        /// root folder and anywhere under the module folder, because the same assembly would then
        /// be reachable from two places.
        /// </summary>
        private void ValidateModuleDirectories()
        {
            // A program whose modules are in its own library probes its own folder: nothing stands twice.
            if (Path.GetFullPath(_modulePath).TrimEnd(Path.DirectorySeparatorChar) == Path.GetDirectoryName(GetType().Assembly.Location))
                return;

            // File names are lowercased on both sides, so names differing only in case still count
            // as the same file.
            var dllsInModuleDirectory = Directory.GetFiles(_modulePath, "*.dll", SearchOption.AllDirectories)
                .Select(dllPath => Path.GetFileName(dllPath).ToLower());

            // Only the root folder itself is scanned, while the module folder is scanned together
            // with its subfolders.
            var dllsInRoot = Directory.GetFiles(Path.GetDirectoryName(GetType().Assembly.Location), "*.dll", SearchOption.TopDirectoryOnly)
                .Select(dllPath => Path.GetFileName(dllPath).ToLower());

            var dllsInBothPlaces = dllsInModuleDirectory.Intersect(dllsInRoot).Where(dllPath =>
                    dllPath.StartsWith("velnolin")
                    || dllPath.StartsWith("evvovik"))
                .ToList();

            if (dllsInBothPlaces.Any())
            {
                // The names are joined with commas, for example "a.dll,b.dll", so the message
                // lists every duplicated file at once.
                var concatenatedList = dllsInBothPlaces.Aggregate((a, b) => a + "," + b);
                throw new Exception("There are DLLs in module directories that are also contained in the root folder: " + concatenatedList);
            }
        }
    }
}
