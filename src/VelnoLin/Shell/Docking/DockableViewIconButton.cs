namespace VelnoLin.Shell.Docking
{
    using System.Windows;
    using VelnoLin.Presentation.Controls;

    /// <summary>
    /// An icon button that is bound to an item.
    /// </summary>
    public class DockableViewIconButton : IconButton
    {
        /// <summary>
        /// The click event.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockableViewIconButton));

        /// <summary>
        /// Invokes when the button is clicked.
        /// </summary>
        public event RoutedEventHandler Clicked
        {
            // Clicked is only exposed here; the code shown never raises ClickedEvent, so whatever
            // uses this button must raise it on the button to reach bubbling handlers.
            add => this.AddHandler(ClickedEvent, value);
            remove => this.RemoveHandler(ClickedEvent, value);
        }
    }
}
