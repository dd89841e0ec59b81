/*
 * Callback signature for listeners told that a text input interaction finished.
 */
namespace VelnoLin.Presentation.Common.Contracts.Text
{
    public delegate void InputTextInteractionFinishedEventHandler(object sender, InputTextInteractionFinishedEventArgs args);
}
