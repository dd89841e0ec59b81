using System;
using System.Windows.Input;

namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>
    /// Immutable record of one mouse input, holding the raw WPF arguments alongside the values
    /// extracted from them.
    /// </summary>
    public class MouseEvent : InputEvent
    {
        #region Constructors

        /// <summary>Constructor.</summary>
        /// <param name="type">  The type.</param>
        /// <param name="button">The button.</param>
        /// <param name="x">     x-coordinate location.</param>
        /// <param name="y">     y-coordinate location.</param>
        /// <param name="delta"> The delta.</param>
        public MouseEvent(MouseEventType type, MouseButtonType button, int x, int y, int delta, MouseEventArgs args)
        {
            Type = type;
            Button = button;
            X = x;
            Y = y;
            // Delta is stored exactly as passed; nothing here checks whether it is zero for events
            // that are not wheel events.
            Delta = delta;
            // The arguments are kept by reference and not validated, so they may be null.
            EventArgs = args;
        }

        #endregion

        #region Members

        /// <summary>
        /// Gets the button.
        /// </summary>
        ///
        /// <value>
        /// The button.
        /// </value>
        public MouseButtonType Button
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the delta.
        /// </summary>
        ///
        /// <value>
        /// The delta.
        /// </value>
        public int Delta
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the event arguments.
        /// </summary>
        ///
        /// <value>
        /// The event arguments.
        /// </value>
        public MouseEventArgs EventArgs
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        ///
        /// <value>
        /// The type.
        /// </value>
        public MouseEventType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the x coordinate.
        /// </summary>
        ///
        /// <value>
        /// The x.
        /// </value>
        public int X
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y coordinate.
        /// </summary>
        ///
        /// <value>
        /// The y.
        /// </value>
        public int Y
        {
            get;
            private set;
        }

        #endregion
    }
}
