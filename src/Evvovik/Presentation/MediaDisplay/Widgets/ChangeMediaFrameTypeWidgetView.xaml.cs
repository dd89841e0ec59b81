/*
 * A button widget view that raises DockableViewIconButton.ClickedEvent from itself whenever the
 * left or right mouse button is pressed over it.
 */
namespace Evvovik.Presentation.MediaDisplay.Widgets
{
    using System.Windows;
    using System.Windows.Input;
    using VelnoLin.Shell.Docking;
    using VelnoLin.Shell.Widgets.ButtonWidget;

    public class ChangeMediaFrameTypeWidgetView : ButtonWidgetView
    {
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Raised in the preview handler after base handling, so it fires on button down rather
            // than on release.
            RaiseOpenedEvent();
        }

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);
            RaiseOpenedEvent();
        }

        /// <summary>
        /// Raises the "Clicked" routed event on this button.
        /// </summary>
        private void RaiseOpenedEvent()
        {
            RoutedEventArgs openedArgs = new RoutedEventArgs(DockableViewIconButton.ClickedEvent);
            RaiseEvent(openedArgs);
        }
    }
}
