using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// An IPrintAction represents an available 'print' action. 
    /// This action can be associated with an object that can be printed.
    /// </summary>
    public interface IPrintAction
    {
        /// <summary>
        /// Gets the display name of this action.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the tooltip that will be displayed once the mouse is moving
        /// over the command button in the UI.
        /// </summary>
        string Tooltip { get; }

        /// <summary>
        /// Gets the icon name that is used for this action in menus etc.
        /// </summary>
        string Icon { get; }

        /// <summary>
        /// Gets the type of object this print action supports.
        /// </summary>
        Type SupportedType { get; }

        /// <summary>
        /// Returns true if this print action can be executed for the specified object.
        /// </summary>
        bool CanExecute(object toPrint);

        /// <summary>
        /// Executes the print action with the specified object being printed.
        /// </summary>
        void Execute(object toPrint);
    }
}
