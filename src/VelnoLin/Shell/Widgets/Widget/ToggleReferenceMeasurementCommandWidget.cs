using System;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Toggles the ReferenceMeasurementInteraction on the workspace.
    /// </summary>
    public class ToggleReferenceMeasurementCommandWidget : MediaWorkspaceInteractionToggleCommandWidget<ReferenceMeasurementInteraction>
    {
        public ToggleReferenceMeasurementCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(notifyPropertyChangedListenerFactory, FenterixWidgetIds.MediaFrameInteraction_ReferenceMeasurement, category)
        {
        }
    }
}
