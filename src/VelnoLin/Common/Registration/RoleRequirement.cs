/*
 * Abstract base for role requirements; each subclass supplies the bootstrapper configurations its
 * role needs.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration
{
    public abstract class RoleRequirement
    {
        #region Constructors

        protected internal RoleRequirement()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Being internal and abstract, this can only be overridden inside this assembly, so
        /// concrete subclasses must live there.
        /// </summary>
        internal abstract IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations();

        #endregion Methods
    }
}
