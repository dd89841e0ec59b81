/*
 * Registers the standalone media relocation workflow as the IMediaRelocationWorkflow
 * implementation while the module pre-initializes.
 */
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

namespace Evvovik.Business.MediaRelocation.Standalone
{
    /// <summary>
    /// The attribute names the module and restricts it to the Standalone role.
    /// </summary>
    [FenterixModule(ModuleName = "Business.MediaRelocation.Standalone", IncludeInRoles = "Standalone")]
    public class MediaRelocationModule : FenterixModuleBase
    {
        #region Methods

        public override void OnPreInitialization(IFenterixContainer container)
        {
            // Registered as a singleton, so each resolution of IMediaRelocationWorkflow from this
            // container gets the same workflow object.
            container.RegisterSingletonInstance<IMediaRelocationWorkflow, MediaRelocationStandaloneWorkflow>();
        }

        #endregion
    }
}
