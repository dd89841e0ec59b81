using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Registers the panorama region editor, which the volume adjustment widget and the workspaces open, and the view and
    /// view model of the tilt head toolbar, which the editor's screen model creates.
    /// </summary>
    [FenterixModule(ModuleName = "Presentation.VolumeAdjustment")]
    public class VolumeAdjustmentPresentationModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // One editor for all callers, as the transfer function editor: it keeps the one screen that is open.
            container.RegisterSingletonInstance<IPanoramaRegionEditorCapability, PanoramaRegionEditorCapability>();
            container.Register<IVolumeAdjustmentToolbarView, VolumeAdjustmentToolbarView>();
            container.Register<IVolumeAdjustmentToolbarViewModel, VolumeAdjustmentToolbarViewModel>();
        }
    }
}
