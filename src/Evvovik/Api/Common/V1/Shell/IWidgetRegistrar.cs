/*
 * Registers media frame widgets by id and category, with a caller-supplied factory, a can-execute
 * check, an execute action and an optional ordering delegate.
 */
using System;
using Evvovik.Api.Common.V1.MediaUi;

namespace Evvovik.Api.Common.V1.Shell
{
    public enum WidgetCategory
    {
        UserDefined,
        FrameManipulation,
        WorkspaceManipulation,
        Info,
        Layout,
        Analysis,
        Printing
    }

    public interface IWidgetRegistrar
    {
        /// <summary>
        /// The factory, canExecute and execute share the type TWidget, and the last two also take
        /// an IMediaFrame; separate tooltips cover the enabled and disabled states.
        /// </summary>
        void RegisterMediaFrameWidget<TWidget>(string id, WidgetCategory widgetCategory, string iconUri, string enabledToolTip, string disabledToolTip, Func<TWidget> widgetFactory, Func<TWidget, IMediaFrame, CanExecuteResult> canExecute, Action<TWidget, IMediaFrame> execute, WidgetOrderDelegate order = null);
    }

    /// <summary>
    /// Given a widget description, the ordering delegate answers with one of the WidgetOrderHint
    /// values below.
    /// </summary>
    public delegate WidgetOrderHint WidgetOrderDelegate(string widgetDescription);

    public enum WidgetOrderHint
    {
        InsertBefore,
        InsertAfter,
        ContinueQuery
    }
}
