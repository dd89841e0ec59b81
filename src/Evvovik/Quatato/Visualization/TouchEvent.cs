using System;
using System.Windows;

using VelnoLin.Tools.CppCliLib.Ext.Windows;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// TouchEvent is an event thrown by Multi-Touch device.
    /// </summary>
    public class TouchEvent : InputEvent
    {
        /// <summary>
        /// Touch action type.
        /// </summary>
        public enum TouchAction
        {
            /// <summary>
            /// Type when one finger is down
            /// </summary>
            Down,
            /// <summary>
            /// Type when the finger moves
            /// </summary>
            Move,
            /// <summary>
            /// Type when the finger is up
            /// </summary>
            Up
        }
        /// <summary>
        /// Get Touch Action Type
        /// </summary>
        public TouchAction Action
        {
            get;
            protected set;
        }
        /// <summary>
        /// Get Finger ID
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }
        /// <summary>
        /// Get Scene (Image) X Coordinate
        /// </summary>
        public int X
        {
            get;
            protected set;
        }
        /// <summary>
        /// Get Scene (Image) Y Coordinate
        /// </summary>
        public int Y
        {
            get;
            protected set;
        }
                /// <summary>
        /// Get Scene (Image) Additional event args
        /// </summary>
        public EventArgs Args { get; set; }
        /// <summary>
        /// A Constructor of TouchEvent
        /// </summary>
        /// <param name="type">Touch Action Type</param>
        /// <param name="id">Finger ID</param>
        /// <param name="x">Scene (Image) X coordinate</param>
        /// <param name="y">Scene (Image) Y coordinate</param>
        public TouchEvent(TouchAction type, int id, int x, int y, EventArgs args)
        {
            // Id tells fingers apart, so Move and Up events can be matched to the Down that
            // started them.
            Action = type;
            Id = id;
            // X and Y are in scene (image) coordinates, not screen coordinates, and are whole
            // numbers.
            X = x;
            Y = y;
            // Args may be null; unlike the other properties it has a public setter and can be
            // replaced later.
            Args = args;
        }
    }
}
