/*
 * Collects the MismatchingModule entries added during module catalog probing. The adapter passes
 * one instance to the directory catalog and registers that same instance as IModuleProbingResult.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin
{
    internal class ModuleProbingResult : IModuleProbingResult
    {
        private readonly List<MismatchingModule> _wrongVersionedModules;

        public ModuleProbingResult()
        {
            _wrongVersionedModules = new List<MismatchingModule>();
        }

        public void AddWrongVersionedModule(MismatchingModule moduleType)
        {
            _wrongVersionedModules.Add(moduleType);
        }

        /// <summary>
        /// Returns the live list, not a copy, so later additions show through.
        /// </summary>
        public IReadOnlyCollection<MismatchingModule> WrongVersionedModules => _wrongVersionedModules;
    }
}
