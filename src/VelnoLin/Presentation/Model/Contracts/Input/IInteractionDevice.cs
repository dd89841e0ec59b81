/*
 * Contract for an input surface that raises InputEvent, controls mouse capture and runs a passed
 * delegate through AsyncInvoke.
 */
using VelnoLin.Presentation.Common.InputEvents;
using System;

namespace VelnoLin.Presentation.Model.Contracts.Input
{
    public delegate void InputEventHandler(InputEvent e);

    public interface IInteractionDevice
    {
        void AsyncInvoke(Delegate d);

        void CaptureMouse();
        void ReleaseMouseCapture();
        bool HasMouseCapture();

        event InputEventHandler InputEvent;
    }

}
