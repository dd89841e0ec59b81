/*
 * Holds a filter mode and its module names; only this assembly can construct it, and nothing
 * outside can change its properties.
 */
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Modularity;

public class ModuleFilterConfiguration
{
    internal ModuleFilterConfiguration(ModuleFilterMode moduleFilterMode, IReadOnlyCollection<string> moduleNames)
    {
        ModuleFilterMode = moduleFilterMode;
        // The collection is kept by reference, so later changes to a mutable list passed in show
        // through here.
        ModuleNames = moduleNames;
    }

    public ModuleFilterMode ModuleFilterMode { get; private set; }
    public IReadOnlyCollection<string> ModuleNames { get; private set; }
}
