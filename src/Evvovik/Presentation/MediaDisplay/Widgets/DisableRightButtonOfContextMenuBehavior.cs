using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Evvovik.Presentation.MediaDisplay.Widgets
{
    /// <summary>
    ///    Behavior for disabling the context menu on a right click
    /// </summary>
    public class DisableRightButtonOfContextMenuBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        ///    Called when the behavior is attached.
        /// </summary>
        protected override void OnAttached()
        {
            // Preview runs before the button handles the press, so the menu visibility is set
            // before any opening.
            AssociatedObject.PreviewMouseDown += SetVisibilityOfContextMenuOnPreviewMouseDown;
            AssociatedObject.MouseRightButtonUp += PreventSettingIsOpenOnContextMenuOnMouseRightButtonDown;
        }

        /// <summary>
        /// Called when the behavior is being detached.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= SetVisibilityOfContextMenuOnPreviewMouseDown;
            AssociatedObject.MouseRightButtonUp -= PreventSettingIsOpenOnContextMenuOnMouseRightButtonDown;
        }

        /// <summary>
        /// Prevents the setting is open on context menu on mouse right button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private static void PreventSettingIsOpenOnContextMenuOnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right button up as handled stops the framework from opening the context
            // menu on right click.
            e.Handled = true;
        }

        /// <summary>
        /// Sets the visibility of the context menu on mouse down event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void SetVisibilityOfContextMenuOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.ContextMenu == null)
            {
                return;
            }

            // Since LeftButton is always Pressed or Released, this currently always makes the menu
            // visible.
            AssociatedObject.ContextMenu.Visibility = e.LeftButton == MouseButtonState.Pressed || e.LeftButton == MouseButtonState.Released
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
}
