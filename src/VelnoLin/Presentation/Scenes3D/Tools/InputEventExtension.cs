/*
 * Converts the application's input events into the 3D engine's event types by testing the runtime
 * type for a mouse, touch or key event. Mouse event types and buttons are mapped by name through
 * the two helper switches. Touch actions and key event types are cast numerically, so each of
 * those enum pairs has to keep the same underlying values.
 */
using System;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Presentation.Common.InputEvents;
using System.Windows.Input;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    public static class InputEventExtension
    {

        public static Evvovik.Quatato.Visualization.InputEvent ToQuatatoEvent(this VelnoLin.Presentation.Common.InputEvents.InputEvent inputEvent)
        {
            if (inputEvent is MouseEvent mouseEvent)
                return new Evvovik.Quatato.Visualization.MouseEvent(ToQuatato(mouseEvent.Type), ToQuatato(mouseEvent.Button), mouseEvent.X, mouseEvent.Y, mouseEvent.Delta, mouseEvent.EventArgs);

            // A touch action converts by its numeric value: if the two enums numbered their
            // members differently, an action would silently become another one.
            if (inputEvent is TouchEvent touchEvent)
                return new Evvovik.Quatato.Visualization.TouchEvent((Evvovik.Quatato.Visualization.TouchEvent.TouchAction)touchEvent.Action, touchEvent.Id, touchEvent.X, touchEvent.Y, touchEvent.Args);

            if (inputEvent is KeyEvent keyEvent)
                return new Evvovik.Quatato.Visualization.KeyEvent((Evvovik.Quatato.Visualization.KeyEventType)keyEvent.Type, keyEvent.Key, keyEvent.EventArgs);

            // A null event matches none of the type tests above, so it also ends here instead of
            // raising a null reference error.
            throw new FenterixNotSupportedException($"InputEvent {inputEvent} not supported.");
        }

        // The two libraries order their mouse names differently: mapped by name. The engine knows no enter;
        // a leave ends a drag as its lost capture does.
        private static Evvovik.Quatato.Visualization.MouseEventType ToQuatato(MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.Down: return Evvovik.Quatato.Visualization.MouseEventType.MouseDown;
                case MouseEventType.Up: return Evvovik.Quatato.Visualization.MouseEventType.MouseUp;
                case MouseEventType.Wheel: return Evvovik.Quatato.Visualization.MouseEventType.MouseWheel;
                case MouseEventType.DoubleClick: return Evvovik.Quatato.Visualization.MouseEventType.MouseDoubleClick;
                case MouseEventType.Leave: return Evvovik.Quatato.Visualization.MouseEventType.LostMouseCapture;
                // A value without its own case still reaches the engine, as a move, instead of
                // being dropped.
                default: return Evvovik.Quatato.Visualization.MouseEventType.MouseMove;
            }
        }

        /// <summary>
        /// Mid becomes Middle and X1 and X2 become XButton1 and XButton2; any value without its own
        /// case becomes None.
        /// </summary>
        private static Evvovik.Quatato.Visualization.MouseButtonType ToQuatato(MouseButtonType button)
        {
            switch (button)
            {
                case MouseButtonType.Left: return Evvovik.Quatato.Visualization.MouseButtonType.Left;
                case MouseButtonType.Mid: return Evvovik.Quatato.Visualization.MouseButtonType.Middle;
                case MouseButtonType.Right: return Evvovik.Quatato.Visualization.MouseButtonType.Right;
                case MouseButtonType.X1: return Evvovik.Quatato.Visualization.MouseButtonType.XButton1;
                case MouseButtonType.X2: return Evvovik.Quatato.Visualization.MouseButtonType.XButton2;
                default: return Evvovik.Quatato.Visualization.MouseButtonType.None;
            }
        }
    }
}
