/*
 * Collects stage registrations and checks that they all share one load order and one IsLegacy
 * value. Check walks the stages in insertion order and compares each with the one before it,
 * throwing InvalidOperationException that names both modules at the first mismatch. IsLegacy
 * reports the first stage's flag, or true when no stage was added.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Modularity;

internal class ModuleCircularDependencyHandler
{
    private readonly List<StageRegistration> _stages;

    internal ModuleCircularDependencyHandler() => _stages = new List<StageRegistration>();

    internal void AddStage(StageRegistration stage) => _stages.Add(stage);

    internal void Check()
    {
        int? loadOrder = null;
        bool? isLegacy = null;
        var moduleName = string.Empty;

        foreach (var stage in _stages)
        {
            // Comparing only with the previous stage is enough, because each stage that passes
            // equals its predecessor, so all equal the first; the first stage skips both checks
            // since the nullables are still unset.
            if (loadOrder.HasValue && stage.LoadOrder != loadOrder.Value)
                throw new System.InvalidOperationException($"The module {stage.ModuleName} has a different load order than the module {moduleName}");

            if (isLegacy.HasValue && stage.IsLegacy != isLegacy.Value)
                throw new System.InvalidOperationException($"The module {stage.ModuleName} has a different IsLegacy property than the module {moduleName}");

            loadOrder = stage.LoadOrder;
            isLegacy = stage.IsLegacy;
            moduleName = stage.ModuleName;
        }
    }

    /// <summary>
    /// An empty list counts as legacy; reading only the first stage stands for all of them once
    /// Check has passed.
    /// </summary>
    internal bool IsLegacy => _stages.Count == 0 || _stages.First().IsLegacy;
    internal IEnumerable<StageRegistration> Stages => _stages;
}
