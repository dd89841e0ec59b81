namespace VelnoLin.Shell.Widgets.Contracts.CommandWidgets
{
    /// <summary>
    /// Extends the ICommandWidgetModel to have a toggle state.
    /// </summary>
    /// <typeparam name="TContext">The type of the context.</typeparam>
    public interface IToggleCommandWidgetModel<TContext> : ICommandWidgetModel<TContext>
    {
        /// <summary>
        /// Gets a value indicating whether this widget is checked.
        /// </summary>
        /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
        bool IsChecked { get; }
    }
}
