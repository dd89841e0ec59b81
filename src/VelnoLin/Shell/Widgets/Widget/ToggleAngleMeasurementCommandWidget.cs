using System;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Toggles the AngleMeasurementInteraction on the workspace.
    /// </summary>
    public class ToggleAngleMeasurementCommandWidget : MediaWorkspaceInteractionToggleCommandWidget<AngleMeasurementInteraction>
    {
        public ToggleAngleMeasurementCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(notifyPropertyChangedListenerFactory, FenterixWidgetIds.MediaFrameInteraction_AngleMeasurement, category)
        {
        }
    }
}
