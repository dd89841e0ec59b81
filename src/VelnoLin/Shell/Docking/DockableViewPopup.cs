using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Shell.Docking
{
    /// <summary>
    /// Popup that re-raises its open and close notifications as bubbling routed events on its
    /// PlacementTarget, so ancestors of that target can handle them like ordinary control events.
    /// </summary>
    public class DockableViewPopup
        : Popup
    {
        /// <summary>
        /// Bubbles up from PlacementTarget, not from the popup, because a popup's content lives in
        /// a separate visual tree.
        /// </summary>
        public static readonly RoutedEvent PopupClosedEvent =
            EventManager.RegisterRoutedEvent(
                "PopupClosed",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(DockableViewPopup));

        public static readonly RoutedEvent PopupOpenedEvent =
            EventManager.RegisterRoutedEvent(
                "PopupOpened",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(DockableViewPopup));

        /// <summary>
        /// CLR wrapper so handlers can be attached in XAML or code like a normal event.
        /// </summary>
        public event RoutedEventHandler PopupClosed
        {
            add
            {
                AddHandler(PopupClosedEvent, value);
            }
            remove
            {
                RemoveHandler(PopupClosedEvent, value);
            }
        }

        public event RoutedEventHandler PopupOpened
        {
            add
            {
                AddHandler(PopupOpenedEvent, value);
            }
            remove
            {
                RemoveHandler(PopupOpenedEvent, value);
            }
        }

        /// <summary>
        /// In order to get the PopupClosed event to appear as a traditional control properly, this routes the RoutedEventHandler from this object to the owner.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Raised after the base handling so IsOpen already reads false in handlers.
            RaiseClosedEvent();
            // Return focus to the owning element after closing; with no target, focus is left
            // where it is.
            if (PlacementTarget != null)
            {
                PlacementTarget.Focus();
            }
        }

        /// <summary>
        /// In order to get the PopupOpened event to appear as a traditional control properly, this routes the RoutedEventHandler from this object to the owner.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            RaiseOpenedEvent();
        }

        /// <summary>
        /// Because of focus issues in a focus-driven system, the mouse event used to close a Popup are "swallowed" and are not handled previously since many of our controls use mouse press events instead of click events.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Captured before the base call so a close caused by this very press can be detected.
            var isOpen = IsOpen;
            base.OnPreviewMouseLeftButtonDown(e);
            // Only a press that actually closed the popup is marked handled; presses on an already
            // closed popup or ones leaving it open pass through.
            if (isOpen && !IsOpen)
            {
                // Because of focus issues in a focus-driven system, the mouse event used to close a Popup are "swallowed" and are not handled previously since many of our controls use mouse press events instead of click events
                e.Handled = true;
            }
        }

        /// <summary>
        /// Because of focus issues in a focus-driven system, the mouse event used to close a Popup are "swallowed" and are not handled previously since many of our controls use mouse press events instead of click events.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Same close detection as the left button, applied to the right button.
            var isOpen = IsOpen;
            base.OnPreviewMouseRightButtonDown(e);
            if (isOpen && !IsOpen)
            {
                // Because of focus issues in a focus-driven system, the mouse event used to close a Popup are "swallowed" and are not handled previously since many of our controls use mouse press events instead of click events
                e.Handled = true;
            }
        }

        private void RaiseClosedEvent()
        {
            // Without a placement target the events are not raised at all, so handlers on
            // ancestors are not notified.
            if (PlacementTarget != null)
            {
                var newEventArgs = new RoutedEventArgs(PopupClosedEvent);
                PlacementTarget.RaiseEvent(newEventArgs);
            }
        }

        private void RaiseOpenedEvent()
        {
            if (PlacementTarget != null)
            {
                var newEventArgs = new RoutedEventArgs(PopupOpenedEvent);
                PlacementTarget.RaiseEvent(newEventArgs);
            }
        }
    }
}
