/*
 * Describes one widget entry: its id, type, category, icon and tooltips, plus delegates that
 * create the instance and, given that instance and a media frame, check and run its action.
 */
using System;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Widgets;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    internal interface IWidgetConfiguration
    {
        string Id { get; }

        Type WidgetType { get; }

        WidgetCategory WidgetCategory { get; }

        string IconUri { get; }

        string EnabledToolTip { get; }

        string DisabledToolTip { get; }

        Func<object> WidgetFactory { get; }

        Func<object, IMediaFrame, CanExecuteResult> CanExecute { get; }

        Action<object, IMediaFrame> Execute { get; }
    }
}
