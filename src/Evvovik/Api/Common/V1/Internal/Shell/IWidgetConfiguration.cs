using System;
using Evvovik.Api.Common.V1.MediaUi;
using Evvovik.Api.Common.V1.Shell;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// Describes one widget: how it is identified, shown, created and run against a media frame.
    /// </summary>
    internal interface IWidgetConfiguration
    {
        string Id { get; }

        Type WidgetType { get; }

        WidgetCategory WidgetCategory { get; }

        string IconUri { get; }

        string EnabledToolTip { get; }

        string DisabledToolTip { get; }

        Func<object> WidgetFactory { get; }

        /// <summary>
        /// Receives the object made by WidgetFactory and the current media frame.
        /// </summary>
        Func<object, IMediaFrame, CanExecuteResult> CanExecute { get; }

        Action<object, IMediaFrame> Execute { get; }
    }
}
