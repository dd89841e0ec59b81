namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    using System.Collections.Generic;

    public interface IModuleProbingResult
    {
        /// <summary>
        /// These modules belong to a different product version than the main product.
        /// </summary>
        IReadOnlyCollection<MismatchingModule> WrongVersionedModules { get; }

        /// <summary>
        /// Adds a wrong versioned module, i.e. a module which belongs to a different product version than the main product
        /// </summary>
        /// <param name="moduleType">Type of the module.</param>
        void AddWrongVersionedModule(MismatchingModule moduleType);
    }
}
