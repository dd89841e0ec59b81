using VelnoLin.Tools.CppCliLib.Ext.Dom.Events;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Tools.CppCliLib.Ext.Windows;

namespace Evvovik.Quatato.Visualization
{
    public interface IInteractionDevice
    {
        /// <summary>
        /// Runs the delegate asynchronously, so its effect is not seen when the call returns.
        /// </summary>
        void AsyncInvoke(Delegate d);
        void CaptureMouse();
        void ReleaseMouseCapture();
        bool HasMouseCapture();
        /// <summary>
        /// Works with the CustomCursors values, which may be null if Arrow failed to load.
        /// </summary>
        void ChangeCursor(Cursor c);
        /// <summary>
        /// An event appeared just in the InteractionDevice
        /// </summary>
        event InputEventHandler InputEvent;
    }

    /// <summary>
    /// A delegate of an input event handler. 
    /// </summary>
    /// <param name="e"><c>InputEvent</c> object.</param>
    public delegate void InputEventHandler(InputEvent e);
}
