using System;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Toggles the Clipping3DInteraction on the workspace.
    /// </summary>
    public class ToggleClipping3DCommandWidget : MediaWorkspaceInteractionToggleCommandWidget<Clipping3DInteraction>
    {
        public ToggleClipping3DCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(notifyPropertyChangedListenerFactory, FenterixWidgetIds.MediaFrameInteraction_Clipping3D, category)
        {
        }
    }
}
