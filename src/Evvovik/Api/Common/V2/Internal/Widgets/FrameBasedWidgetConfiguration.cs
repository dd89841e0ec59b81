/*
 * Holds one frame-based widget's registration: its identity, widget type, category, icon and
 * tooltips, plus the delegates that create the widget and that decide on and run its command for a
 * media frame. All values are set once in the constructor and have private setters.
 */
using System;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Widgets;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    internal class FrameBasedWidgetConfiguration : IWidgetConfiguration
    {
        public FrameBasedWidgetConfiguration(string id, Type widgetType, WidgetCategory widgetCategory, string iconUri, string enabledToolTip, string disabledToolTip, Func<object> widgetFactory, Func<object, IMediaFrame, CanExecuteResult> canExecute, Action<object, IMediaFrame> execute)
        {
            Id = id;
            WidgetType = widgetType;
            WidgetCategory = widgetCategory;
            IconUri = iconUri;
            EnabledToolTip = enabledToolTip;
            DisabledToolTip = disabledToolTip;
            WidgetFactory = widgetFactory;
            CanExecute = canExecute;
            Execute = execute;
        }

        public string Id { get; private set; }
        /// <summary>
        /// WrappingFrameBasedCommandWidget finds its configuration by this type and requires
        /// exactly one match in the pool.
        /// </summary>
        public Type WidgetType { get; private set; }
        public WidgetCategory WidgetCategory { get; private set; }
        public string IconUri { get; private set; }
        public string EnabledToolTip { get; private set; }
        public string DisabledToolTip { get; private set; }
        public Func<object> WidgetFactory { get; private set; }
        /// <summary>
        /// Its result decides whether the command is enabled and how soon it is checked again.
        /// </summary>
        public Func<object, IMediaFrame, CanExecuteResult> CanExecute { get; private set; }
        public Action<object, IMediaFrame> Execute { get; private set; }
    }
}
