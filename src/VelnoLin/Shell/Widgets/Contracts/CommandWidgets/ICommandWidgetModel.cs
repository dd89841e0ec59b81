using System;

namespace VelnoLin.Shell.Widgets.Contracts.CommandWidgets
{
    /// <summary>
    /// Describes the return structure of a command widget as an interface for the view model.
    /// </summary>
    /// <typeparam name="TContext">Type of the context.</typeparam>
    public interface ICommandWidgetModel<TContext> : IWidgetModel<TContext>
    {
        /// <summary>
        /// Call this method to notify the widget that it has to call CanExecute on the WidgetCommand.
        /// </summary>
        Action UpdateWidgetCommand { get; set; }

        /// <summary>
        /// Determines whether this instance can excecute the specified context.
        /// </summary>
        bool CanExcecute();

        /// <summary>
        /// Excecutes the specified context.
        /// </summary>
        void Excecute();
    }
}
