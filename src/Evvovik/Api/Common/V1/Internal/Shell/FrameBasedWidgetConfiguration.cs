/*
 * Holds the settings of one media-frame widget: identity, widget type, category, icon, tool tips
 * and three delegates typed on object. None of them change after construction. WidgetRegistrar
 * builds these with delegates that cast the object back to the concrete widget type.
 * WrappingFrameBasedCommandWidget finds its entry by WidgetType, calls WidgetFactory once, and
 * then passes that object and the current frame to CanExecute and Execute.
 */
using Evvovik.Api.Common.V1.MediaUi;
using Evvovik.Api.Common.V1.Shell;
using System;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class FrameBasedWidgetConfiguration : IWidgetConfiguration
    {
        public FrameBasedWidgetConfiguration(
            string id, Type widgetType, WidgetCategory widgetCategory, string iconUri, string enabledToolTip, string disabledToolTip,
            Func<object> widgetFactory, Func<object, IMediaFrame, CanExecuteResult> canExecute, Action<object, IMediaFrame> execute)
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
        public Type WidgetType { get; private set; }
        public WidgetCategory WidgetCategory { get; private set; }
        public string IconUri { get; private set; }
        public string EnabledToolTip { get; private set; }
        public string DisabledToolTip { get; private set; }
        public Func<object> WidgetFactory { get; private set; }
        public Func<object, IMediaFrame, CanExecuteResult> CanExecute { get; private set; }
        public Action<object, IMediaFrame> Execute { get; private set; }
    }
}
