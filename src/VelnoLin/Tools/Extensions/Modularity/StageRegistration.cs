using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// What one module registered with the <see cref="ModuleInitializationService"/>: its name, load order and
    /// dependencies, and the callbacks of its stages (each may be null).
    /// </summary>
    public class StageRegistration
    {
        public StageRegistration(Type moduleType, string moduleName, int? loadOrder, bool isLegacy, IEnumerable<string> dependencies)
        {
            ModuleType = moduleType;
            ModuleName = moduleName;
            LoadOrder = loadOrder;
            IsLegacy = isLegacy;
            Dependencies = dependencies ?? new string[0];
        }

        public Type ModuleType { get; }

        public string ModuleName { get; }

        public int? LoadOrder { get; }

        public bool IsLegacy { get; }

        public IEnumerable<string> Dependencies { get; }

        public Action OnMergeResourceDictionaries { get; set; }

        public Action<IFenterixContainer> OnPreInitialization { get; set; }

        public Action<IFenterixContainer> OnInitialization { get; set; }

        public Action<IFenterixContainer> OnPostInitialization { get; set; }

        public Action<IFenterixContainer> OnStartUp { get; set; }

        public Action OnShutdown { get; set; }
    }
}
