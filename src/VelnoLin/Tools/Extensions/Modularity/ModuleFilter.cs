using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Modularity;

/// <summary>
/// Provides the ability to filter modules 
/// </summary>
public class ModuleFilter
{
    /// <summary>
    /// Stays null until one of the configure methods runs, so GetConfiguration can return null.
    /// </summary>
    private ModuleFilterConfiguration _moduleFilterConfiguration;

    private ModuleFilter()
    {
    }

    /// <summary>
    /// Creates a new ModuleFilter for configuring a module filter from a configuration section (<see cref="UseConfigSection() "/> when
    /// no other configuration option has been performed on the module filter.
    /// </summary>
    public static ModuleFilter CreateAndConfigureBySection()
    {
        var moduleFilterBySection = new ModuleFilter();
        moduleFilterBySection.UseConfigSection();
        return moduleFilterBySection;
    }

    /// <summary>
    /// Configures this <see cref="ModuleFilter"/> by the content of the configuration section named 'moduleFilter'
    /// </summary>
    public void UseConfigSection()
    {
        // Returns null when the configuration file has no 'moduleFilter' section.
        var moduleFilterSection = (ModuleFilterSection)ConfigurationManager.GetSection("moduleFilter");
        if (moduleFilterSection == null)
            _moduleFilterConfiguration = new ModuleFilterConfiguration(ModuleFilterMode.IncludeAllProbedModules, new List<string>());
        else
            IncludeModules(moduleFilterSection.IncludedModules.Cast<ModuleElement>().Select(module => module.Name).ToList());
    }

    /// <summary>
    /// Instructs ModuleProbing to ignore all the given modules
    /// </summary>
    /// <param name="moduleNames">List of module names (class names of the modules)</param>
    public void ExcludeModules(IReadOnlyCollection<string> moduleNames)
    {
        // Each configure call replaces the previous configuration instead of merging with it.
        _moduleFilterConfiguration = new ModuleFilterConfiguration(ModuleFilterMode.ExcludeNamedModules, moduleNames);
    }

    /// <summary>
    /// Instructs ModuleProbing to process only the given modules and ignore all others
    /// </summary>
    /// <param name="moduleNames">List of module names (class names of the modules)</param>
    public void IncludeModules(IReadOnlyCollection<string> moduleNames)
    {
        _moduleFilterConfiguration = new ModuleFilterConfiguration(ModuleFilterMode.IncludeNamedModules, moduleNames);
    }

    /// <summary>
    /// Returns null when nothing has been configured yet.
    /// </summary>
    public ModuleFilterConfiguration GetConfiguration()
    {
        return _moduleFilterConfiguration;
    }
}
