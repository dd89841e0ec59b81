namespace Evvovik.Api.Common.V2.Widgets.Toolbar
{
    /// <summary>
    /// Asked about each existing widget, by its description, to place a new widget before or
    /// after it.
    /// </summary>
    public delegate WidgetOrderHint WidgetOrderDelegate(string widgetDescription);

    public enum WidgetOrderHint
    {
        /// <summary>
        /// Defers the decision to the next widget in the query.
        /// </summary>
        ContinueQuery,
        Decrease,
        Increase
    }
}
