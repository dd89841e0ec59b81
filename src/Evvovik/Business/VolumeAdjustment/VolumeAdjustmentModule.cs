/*
 * Module entry point that, on initialization, registers the factory that creates volume adjustment
 * screen models. It also adds two command widgets: one opens the transfer function editor and the
 * other opens the panorama region editor.
 */
using VelnoLin.Shell.Widgets.Extensions;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Business.VolumeAdjustment.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.VolumeAdjustment.Resources.Properties;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.VolumeAdjustment
{
    [FenterixModule(ModuleName = "Business.VolumeAdjustment")]
    public class VolumeAdjustmentModule : FenterixModuleBase
    {
        public override void OnInitialization(IFenterixContainer container)
        {
            // The factory is registered under its interface as a single shared instance, so every
            // screen model it creates draws on the same injected services.
            container.RegisterSingletonInstance<IVolumeAdjustmentScreenModelFactory, VolumeAdjustmentScreenModelFactory>();
            // Both widgets go into every toolbar registration category under the anatomic setting
            // widget category. Each has its own icon and separate tooltips for its enabled and
            // disabled states.
            container.RegisterCommandWidget<OpenTransferFunctionEditorCommandWidget>(ToolbarRegistrationCategory.All,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.AnatomicSetting, Evvovik.VolumeAdjustment.Resources.Properties.ModuleResources.Icon_OpenTransferFunctionEditorCommandWidget,
                Evvovik.VolumeAdjustment.Resources.Properties.Resources.ToolTip_EnabledOpenTransferFunctionEditorCommandWidget,
                Evvovik.VolumeAdjustment.Resources.Properties.Resources.ToolTip_DisabledOpenTransferFunctionEditorCommandWidget);
            container.RegisterCommandWidget<OpenPanoramaRegionEditorCommandWidget>(ToolbarRegistrationCategory.All,
                                            VelnoLin.Shell.Widgets.Contracts.WidgetCategories.AnatomicSetting, Evvovik.VolumeAdjustment.Resources.Properties.ModuleResources.Icon_OpenPanoramaCurveEditorCommandWidget,
                                            Evvovik.VolumeAdjustment.Resources.Properties.Resources.ToolTip_EnabledOpenPanoramaCurveEditorCommandWidget,
                                            Evvovik.VolumeAdjustment.Resources.Properties.Resources.ToolTip_DisabledOpenPanoramaCurveEditorCommandWidget);
        }
    }
}
