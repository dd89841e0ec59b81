using System;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Widgets.Toolbar;

namespace Evvovik.Api.Common.V2.Widgets
{
    /// <summary>
    /// The widget category of the shell that a media frame widget is shown under.
    /// </summary>
    public enum WidgetCategory
    {
        MeasurementLines,
        MeasurementAngle,
        MeasurementProbe,
        MeasurementEllipse,
        MeasurementRectangle,
        MeasurementTools,
        MeasurementSensor
    }

    public interface IWidgetRegistrar
    {
        /// <summary>
        /// canExecute decides whether execute may run on the given frame; the widget is placed on
        /// the toolbars of toolbarCategory.
        /// </summary>
        void RegisterMediaFrameWidget<TWidget>(string id, WidgetCategory widgetCategory, ToolbarCategory toolbarCategory, string iconUri, string enabledToolTip, string disabledToolTip, Func<TWidget> widgetFactory, Func<TWidget, IMediaFrame, CanExecuteResult> canExecute, Action<TWidget, IMediaFrame> execute, WidgetOrderDelegate order = null);

        /// <summary>
        /// Places the widget on the toolbar of the 2D workspace.
        /// </summary>
        void RegisterMediaFrameWidget<TWidget>(string id, WidgetCategory widgetCategory, string iconUri, string enabledToolTip, string disabledToolTip, Func<TWidget> widgetFactory, Func<TWidget, IMediaFrame, CanExecuteResult> canExecute, Action<TWidget, IMediaFrame> execute, WidgetOrderDelegate order = null);
    }
}
