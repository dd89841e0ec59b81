using System;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Presentation.Common.InputEvents;
using System.Windows.Input;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    /// <summary>
    /// Maps workstation input events onto the rendering engine's own event types so views can
    /// forward them unchanged.
    /// </summary>
    public static class InputEventExtension
    {

        public static Evvovik.Quatato.Visualization.InputEvent ToQuatatoEvent(this VelnoLin.Presentation.Common.InputEvents.InputEvent inputEvent)
        {
            if (inputEvent is MouseEvent mouseEvent)
                return new Evvovik.Quatato.Visualization.MouseEvent(mouseEvent.Type, mouseEvent.Button, mouseEvent.X, mouseEvent.Y, mouseEvent.Delta, mouseEvent.EventArgs);

            if (inputEvent is TouchEvent touchEvent)
                return new Evvovik.Quatato.Visualization.TouchEvent(touchEvent.Action, touchEvent.Id, touchEvent.X, touchEvent.Y, touchEvent.Args);

            if (inputEvent is KeyEvent keyEvent)
                return new Evvovik.Quatato.Visualization.KeyEvent(keyEvent.Type, keyEvent.Key, keyEvent.EventArgs);

            // Only mouse, touch and key events are mapped; any other subtype, and a null event,
            // ends here with an exception.
            throw new ElbeRo($"InputEvent {inputEvent} not supported.");
        }
    }
}
