using System;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Toggles the BrightnessContrastAdjustmentInteraction (the adjustment mode) on the workspace.
    /// </summary>
    public class ToggleAdjustmentModeCommandWidget : MediaWorkspaceInteractionToggleCommandWidget<BrightnessContrastAdjustmentInteraction>
    {
        public ToggleAdjustmentModeCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(notifyPropertyChangedListenerFactory, FenterixWidgetIds.MediaFrameInteraction_BrightnessContrastAdjustment, category)
        {
        }
    }
}
