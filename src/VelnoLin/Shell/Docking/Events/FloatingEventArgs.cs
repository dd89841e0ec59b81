using System.Windows;

namespace VelnoLin.Shell.Docking.Events
{
    /// <summary>
    /// Raised when a docked panel is torn off to float: where the floating window goes relative to
    /// the cursor, and whether the user is still dragging it.
    /// </summary>
    public class FloatingEventArgs : RoutedEventArgs
    {
        public FloatingEventArgs(RoutedEvent routedEvent, object source, Point offset, bool isDrag)
            : base(routedEvent, source)
        {
            Offset = offset;
            IsDrag = isDrag;
        }

        /// <summary>
        /// Offset of the floating window from the cursor.
        /// </summary>
        public Point Offset { get; }

        /// <summary>
        /// True while the panel is dragged, so the window goes on moving with the mouse.
        /// </summary>
        public bool IsDrag { get; }
    }

    public delegate void FloatingEventHandler(object sender, FloatingEventArgs args);
}
