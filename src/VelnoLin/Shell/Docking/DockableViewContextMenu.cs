namespace VelnoLin.Shell.Docking
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VelnoLin.Presentation.Common.Contracts;

    /// <summary>
    /// A context menu that allows multiple instances of the same context menu to be open
    /// at the same time. The <see cref="ContextMenu.IsOpen"/> property not necessarily
    /// set to true for these instances.
    /// </summary>
    public class DockableViewContextMenu : ContextMenu
    {
        /// <summary>
        /// The popup closed event.
        /// </summary>
        public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent("PopupClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockableViewContextMenu));

        /// <summary>
        /// The popup opened event.
        /// </summary>
        public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent("PopupOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockableViewContextMenu));

        /// <summary>
        /// The is open internal property.
        /// </summary>
        public static readonly DependencyProperty IsOpenInternalProperty = DependencyProperty.Register("IsOpenInternal", typeof(bool), typeof(DockableViewContextMenu), new PropertyMetadata(false, new PropertyChangedCallback(HandleIsOpenInternalChanged)));

        /// <summary>
        /// Gets or sets the is open internal.
        /// </summary>
        public bool IsOpenInternal
        {
            get => (bool)this.GetValue(IsOpenInternalProperty);
            set => this.SetValue(IsOpenInternalProperty, value);
        }

        /// <summary>
        /// Invokes when the context menu is closed.
        /// </summary>
        public event RoutedEventHandler PopupClosed
        {
            add => this.AddHandler(PopupClosedEvent, value);
            remove => this.RemoveHandler(PopupClosedEvent, value);
        }

        /// <summary>
        /// Invokes when the context menu is opened.
        /// </summary>
        public event RoutedEventHandler PopupOpened
        {
            add => this.AddHandler(PopupOpenedEvent, value);
            remove => this.RemoveHandler(PopupOpenedEvent, value);
        }

        /// <inheritdoc/>
        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);

            // Focus goes back to the element the menu was opened for; with no placement target,
            // focus is left where it is.
            if (this.PlacementTarget is { } pt)
            {
                pt.Focus();
            }

            // The closed event is raised after focus is restored, so handlers on the target
            // already see it focused.
            this.RaiseClosedEvent();
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // IsOpen is read before the base handler runs, so a click that makes the base close
            // the menu can be told apart from a click on a menu that was already closed.
            var openPopup = this.IsOpen;

            base.OnPreviewMouseLeftButtonDown(e);

            // When this click closed the menu, the event is marked handled so it does not also
            // reach the elements under the menu.
            if (openPopup && !this.IsOpen)
            {
                e.Handled = true;
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Same capture as the left button: the open state from before the base handler lets a
            // closing right click be detected.
            var openPopup = this.IsOpen;

            base.OnPreviewMouseRightButtonDown(e);

            if (openPopup && !this.IsOpen)
            {
                e.Handled = true;
            }
        }

        private static void HandleIsOpenInternalChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not DockableViewContextMenu contextMenu)
            {
                return;
            }

            // Only a change to true raises the opened event; going back to false raises nothing,
            // since closing is reported from OnClosed.
            if (!(bool)e.NewValue)
            {
                return;
            }

            contextMenu.RaiseOpenedEvent();
        }

        private void RaiseClosedEvent()
        {
            // Both events are raised on the placement target rather than on the menu, so they
            // bubble up through the target's own ancestors.
            if (this.PlacementTarget == null)
            {
                return;
            }

            var routedEvent = new RoutedEventArgs(PopupClosedEvent);
            this.PlacementTarget.RaiseEvent(routedEvent);
        }

        private void RaiseOpenedEvent()
        {
            if (this.PlacementTarget == null)
            {
                return;
            }

            var routedEvent = new RoutedEventArgs(PopupOpenedEvent);
            this.PlacementTarget.RaiseEvent(routedEvent);
        }
    }
}
