using System.Windows;
using System.Windows.Input;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    /// <summary>
    /// The event translator is responsible for the creation of input events from corresponding raw data.
    /// It works closely with the associated viewport implementation.
    /// </summary>
    public class EventTranslatorWpf
    {
        /// <summary>
        /// The parent is used for the conversion of mouse positions.
        /// </summary>
        private IInputElement _parent;

        /// <summary>
        /// Creates a new event translator for the passed in parent.
        /// </summary>
        /// <param name="parent">The parent is used for the conversion of mouse positions.</param>
        public EventTranslatorWpf(IInputElement parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Creates a keyboard event. This will convert the key codes. 
        /// </summary>
        /// <param name="e">The wpf key event args.</param>
        /// <param name="type">The event type.</param>
        /// <returns>The KeyEvent.</returns>
        public KeyEvent CreateKeyEvent(System.Windows.Input.KeyEventArgs e, KeyEventType type)
        {
            // When Alt is held or the key is a system key such as F10, WPF reports Key.System and
            // puts the real key in SystemKey, so this unwraps it; otherwise Alt combinations would
            // all arrive as the same key.
            return new KeyEvent(type, e.Key == Key.System ? e.SystemKey : e.Key, e);
        }

        /// <summary>
        /// Creates a MouseEvent and converts the MouseButton to the appropriate MouseButtonType.
        /// </summary>
        /// <param name="e">The WPF MouseButtonEvent.</param>
        /// <param name="type">THe event type of the mouse event.</param>
        /// <returns>The converted mouse event.</returns>
        public MouseEvent CreateMouseButtonEvent(MouseButtonEventArgs e, MouseEventType type)
        {
            // Buttons not listed below keep None rather than failing, so every WPF button yields
            // an event.
            MouseButtonType mb = MouseButtonType.None;
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    mb = MouseButtonType.Left;
                    break;
                case MouseButton.Middle:
                    mb = MouseButtonType.Middle;
                    break;
                case MouseButton.Right:
                    mb = MouseButtonType.Right;
                    break;
                case MouseButton.XButton1:
                    mb = MouseButtonType.XButton1;
                    break;
                case MouseButton.XButton2:
                    mb = MouseButtonType.XButton2;
                    break;
            }

            return CreateMouseEvent(e, mb, type);
        }

        /// <summary>
        /// Creates a mouse move event. When the mouse is pressed a mouse button code is included.
        /// </summary>
        /// <param name="e">The WPF MouseEventArgs</param>
        /// <returns>A corresponding mouse move event.</returns>
        public MouseEvent CreateMouseMoveEvent(MouseEventArgs e)
        {
            MouseButtonType mb = MouseButtonType.None;
            // Only one button can be reported, so when several are held the first pressed one in
            // this order wins: Left, Right, Middle, XButton1, XButton2. A drag with left and right
            // held reports Left.
            if (e.LeftButton == MouseButtonState.Pressed)
                mb = MouseButtonType.Left;
            else if (e.RightButton == MouseButtonState.Pressed)
                mb = MouseButtonType.Right;
            else if (e.MiddleButton == MouseButtonState.Pressed)
                mb = MouseButtonType.Middle;
            else if (e.XButton1 == MouseButtonState.Pressed)
                mb = MouseButtonType.XButton1;
            else if (e.XButton2 == MouseButtonState.Pressed)
                mb = MouseButtonType.XButton2;

            return CreateMouseEvent(e, mb, MouseEventType.MouseMove);
        }

        /// <summary>
        /// Creates a logically correct mouse wheel event. This calls the factory method CreateMouseEvent
        /// and passes MouseButtonType.None as no mouse button is pressed during a wheel event.
        /// </summary>
        /// <param name="e">The WPF wheel event.</param>
        /// <returns>A corresponding Quatato mouse wheel event.</returns>
        public MouseEvent CreateMouseWheelEvent(MouseWheelEventArgs e)
        {
            // Delta is passed through unscaled as WPF gives it, signed by direction; callers
            // dividing by a notch size must do so themselves.
            return CreateMouseEvent(e, MouseButtonType.None, MouseEventType.MouseWheel, e.Delta);
        }

        /// <summary>
        /// The central factory method for mouse event.
        /// </summary>
        /// <param name="e">The wpf event object.</param>
        /// <param name="mb">The mouse button.</param>
        /// <param name="type">The event type.</param>
        /// <param name="delta">The delta, only used for wheel events.</param>
        /// <returns>The corresponding quatato event.</returns>
        private MouseEvent CreateMouseEvent(MouseEventArgs e, MouseButtonType mb, MouseEventType type, int delta = 0)
        {
            // Positions are taken relative to the parent given at construction, not to the element
            // that raised the event.
            var position = e.GetPosition(_parent);

            // The cast truncates toward zero rather than rounding, so 10.9 becomes 10 and -0.5
            // becomes 0; touch positions elsewhere are rounded instead.
            return new MouseEvent(type, mb, (int)position.X, (int)position.Y, delta, e);
        }
    }
}
