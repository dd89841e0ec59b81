/*
 * Button view whose click either opens its context menu when that menu holds several entries or
 * directly runs the one entry's command when it holds exactly one.
 */
using System.Windows;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;

namespace Evvovik.Presentation.Reporting.Widgets
{
    /// <summary>
    ///     The print widget view.
    /// </summary>
    public class PrintWidgetView : ButtonWidgetView
    {
        #region Override

        /// <summary>
        ///     Callback when clicked.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            if(ContextMenu == null)
            {
                return;
            }

            // The placement target and data context are set before the menu opens, so it appears
            // at this button and binds to the same view model.
            ContextMenu.PlacementTarget = this;
            ContextMenu.DataContext = DataContext;

            // For example, 3 items open the menu, 1 item runs its command without showing the
            // menu, and 0 items do nothing.
            if (ContextMenu.Items.Count > 1)
            {
                ContextMenu.IsOpen = true;
            }
            else if(ContextMenu.Items.Count == 1)
            {
                var item = ContextMenu.Items[0] as ContextMenuItem;
                // The command is called with a null parameter and only executed if CanExecute
                // allows it.
                if (item.Command.CanExecute(null))
                {
                    item.Command.Execute(null);
                }
            }
        }

        #endregion
    }
}
