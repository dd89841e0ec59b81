using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Presentation.Common.InputEvents;

namespace VelnoLin.Presentation.Controls.Interaction
{
    /// <summary>
    /// Utility class used for converting the default WPF mouse and key events
    /// to our equivalents.
    /// </summary>
    public class EventTranslatorWpf
    {
        /// <summary>
        /// All positions are measured against this element; the caller keeps it alive and unchanged
        /// for the translator's lifetime.
        /// </summary>
        private IInputElement _parent;

        /// <summary>
        /// Initializes a new instance of EventTranslatorWpf class.
        /// </summary>
        /// <param name="parent">
        /// A parent input element against which the mouse event is raised.
        /// Mouse positions on newly created MouseEvent instances are calculated relatively
        /// to this instance.
        /// </param>
        public EventTranslatorWpf(IInputElement parent)
        {
            _parent = parent;
        }

        public KeyEvent CreateKeyEvent(KeyEventArgs e, KeyEventType type)
        {
            // When Alt is involved WPF reports Key.System and puts the real key in SystemKey, so
            // the real key is taken from there; otherwise Alt combinations would all map to
            // System.
            return new KeyEvent(type, e.Key != Key.System ? e.Key : e.SystemKey, e);
        }

        /// <summary>
        /// Creates the MouseEvent from the System.Windows.Input.MouseButtonEventArgs.
        /// </summary>
        /// <param name="e">Event arguments object to extract event data from.</param>
        /// <param name="type">Event type determining whether the event is a MouseDown or a MouseUp.</param>
        /// <returns>New instance of MouseEvent class.</returns>
        public MouseEvent CreateMouseButtonEvent(MouseButtonEventArgs e, MouseEventType type)
        {
            // Stays None if ChangedButton matches none of the cases below.
            MouseButtonType mb = MouseButtonType.None;

            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    mb = MouseButtonType.Left;
                    break;

                case MouseButton.Middle:
                    mb = MouseButtonType.Mid;
                    break;

                case MouseButton.Right:
                    mb = MouseButtonType.Right;
                    break;

                case MouseButton.XButton1:
                    mb = MouseButtonType.X1;
                    break;

                case MouseButton.XButton2:
                    mb = MouseButtonType.X2;
                    break;
            }

            // Button events carry no wheel movement, so delta is always 0.
            return CreateMouseEvent(e, mb, type, 0);
        }


        public MouseEvent CreateMouseMoveEvent(MouseEventArgs e)
        {
            MouseButtonType mb = MouseButtonType.None;

            // Only one button can be reported; when several are held, the first in the order Left,
            // Right, Middle, X1, X2 wins.
            if (e.LeftButton == MouseButtonState.Pressed) mb = MouseButtonType.Left;
            else if (e.RightButton == MouseButtonState.Pressed) mb = MouseButtonType.Right;
            else if (e.MiddleButton == MouseButtonState.Pressed) mb = MouseButtonType.Mid;
            else if (e.XButton1 == MouseButtonState.Pressed) mb = MouseButtonType.X1;
            else if (e.XButton2 == MouseButtonState.Pressed) mb = MouseButtonType.X2;

            return CreateMouseEvent(e, mb, MouseEventType.Move, 0);
        }

        /// <summary>
        /// Creates the MouseEvent from the System.Windows.Input.MouseWheelEventArgs.
        /// </summary>
        /// <param name="e">Event arguments object to extract event data from.</param>
        /// <returns>New instance of MouseEvent class.</returns>
        public MouseEvent CreateMouseWheelEvent(MouseWheelEventArgs e)
        {
            // Delta is passed through unscaled, in WPF units, where one wheel notch is usually
            // 120.
            return CreateMouseEvent(e, MouseButtonType.None, MouseEventType.Wheel, e.Delta);
        }

        public MouseEvent CreateMouseEnterEvent(MouseEventArgs e)
        {
            Point pos = e.GetPosition(_parent);
            // Coordinates are cut to int, not rounded, so 10.9 becomes 10 and -0.5 becomes 0.
            return new MouseEvent(MouseEventType.Enter, MouseButtonType.None, (int)pos.X, (int)pos.Y, 0, e);
        }

        public MouseEvent CreateMouseLeaveEvent(MouseEventArgs e)
        {
            Point pos = e.GetPosition(_parent);
            return new MouseEvent(MouseEventType.Leave, MouseButtonType.None, (int)pos.X, (int)pos.Y, 0, e);
        }

        /// <summary>
        /// Helper method for constructing of the actual MouseEvent based on event data.
        /// </summary>
        /// <param name="e">Event arguments object to extract event data from.</param>
        /// <param name="mb">Mouse button type for the event.</param>
        /// <param name="type">Type of MouseEvent we are going to create.</param>
        /// <param name="delta">Mouse wheel delta.</param>
        /// <returns>New instance of MouseEvent class.</returns>
        private MouseEvent CreateMouseEvent(MouseEventArgs e, MouseButtonType mb,
            MouseEventType type, int delta)
        {
            // Fractional device-independent coordinates are truncated toward zero when they are
            // cast to int.
            Point pos = e.GetPosition(_parent);
            return new MouseEvent(type, mb, (int)pos.X, (int)pos.Y, delta, e);
        }
    }
}
