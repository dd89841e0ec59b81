using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// One stage registration of a load-order group, linked to the registrations of the group that it depends on
    /// (its dependencies) and that depend on it (its children).
    /// </summary>
    internal class ModuleLoadHelper
    {
        private readonly StageRegistration _registration;
        private readonly List<ModuleLoadHelper> _dependencies = new List<ModuleLoadHelper>();

        internal ModuleLoadHelper(StageRegistration registration) => _registration = registration;

        internal List<ModuleLoadHelper> Children { get; } = new List<ModuleLoadHelper>();

        /// <summary>
        /// Links the other registration as a dependency of this one when this one depends on it by name.
        /// </summary>
        internal void Link(ModuleLoadHelper other)
        {
            if (other == this || !_registration.Dependencies.Contains(other._registration.ModuleName))
                return;

            _dependencies.Add(other);
            other.Children.Add(this);
        }

        /// <summary>
        /// Adds the stages of the dependencies first, then this one, each once; the members of a dependency cycle
        /// end up in the same handler.
        /// </summary>
        internal void AddDependencies(ModuleCircularDependencyHandler mcdHandler) => AddDependencies(mcdHandler, new HashSet<ModuleLoadHelper>());

        private void AddDependencies(ModuleCircularDependencyHandler mcdHandler, HashSet<ModuleLoadHelper> visiting)
        {
            if (!visiting.Add(this) || mcdHandler.Stages.Contains(_registration))
                return;

            foreach (var dependency in _dependencies)
                dependency.AddDependencies(mcdHandler, visiting);

            mcdHandler.AddStage(_registration);
        }
    }
}
