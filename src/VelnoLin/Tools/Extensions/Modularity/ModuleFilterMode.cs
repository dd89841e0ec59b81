/*
 * Selects all probed modules, only the named modules, or all except the named ones.
 */
namespace VelnoLin.Tools.Extensions.Modularity
{
    public enum ModuleFilterMode
    {
        IncludeAllProbedModules,
        IncludeNamedModules,
        ExcludeNamedModules
    }
}
