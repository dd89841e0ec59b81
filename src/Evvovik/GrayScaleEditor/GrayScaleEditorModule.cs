using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// Registers the grey-scale editor, which the import opens for third-party volumes.
    /// </summary>
    [FenterixModule(ModuleName = "GrayScaleEditor")]
    public class GrayScaleEditorModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Register<IGrayScaleAdjusterCapability, GrayScaleAdjusterCapability>();
        }
    }
}
