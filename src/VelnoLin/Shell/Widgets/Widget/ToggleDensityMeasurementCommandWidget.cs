using System;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Toggles the DensityMeasurementInteraction on the workspace.
    /// </summary>
    public class ToggleDensityMeasurementCommandWidget : MediaWorkspaceInteractionToggleCommandWidget<DensityMeasurementInteraction>
    {
        public ToggleDensityMeasurementCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(notifyPropertyChangedListenerFactory, FenterixWidgetIds.MediaFrameInteraction_DensityMeasurement, category)
        {
        }
    }
}
