using System;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Toggles the DistanceMeasurementInteraction on the workspace.
    /// </summary>
    public class ToggleDistanceMeasurementCommandWidget : MediaWorkspaceInteractionToggleCommandWidget<DistanceMeasurementInteraction>
    {
        public ToggleDistanceMeasurementCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(notifyPropertyChangedListenerFactory, FenterixWidgetIds.MediaFrameInteraction_DistanceMeasurement, category)
        {
        }
    }
}
