namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Widget model bound to a typed context.
    /// </summary>
    public interface IWidgetModel<TContext> : IWidgetModel
    {
        /// <summary>
        /// Context of the Widget.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        TContext Context { get; set; }

        /// <summary>
        /// Clones a new widget.
        /// </summary>
        IWidgetModel<TContext> Clone();

        /// <summary>
        /// Checks whether the widget can work with the given context before it is assigned.
        /// </summary>
        bool IsReadyForContext(TContext context);
    }
}
