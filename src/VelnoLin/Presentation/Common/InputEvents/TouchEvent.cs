using System;

namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>Defines the Touch Events.</summary>
    public class TouchEvent : InputEvent
    {
        /// <summary>Values that represent TouchActions.</summary>
        public enum TouchAction
        {
            /// <summary>
            /// Down, Move and Up describe a single contact's lifecycle; Id ties the events of one
            /// contact together.
            /// </summary>
            Down,
            Move,
            Up
        }

        #region Members

        /// <summary>
        /// Gets the event action.
        /// </summary>
        ///
        /// <value>
        /// The action.
        /// </value>
        public TouchAction Action { get; protected set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        ///
        /// <value>
        /// The identifier.
        /// </value>
        public int Id { get; protected set; }

        /// <summary>
        /// Gets the x-coordinate of this <see cref="TouchEvent"/>
        /// </summary>
        ///
        /// <value>The x-coordinate of this <see cref="TouchEvent"/></value>
        public int X { get; protected set; }

        /// <summary>
        /// Gets the y-coordinate of this <see cref="TouchEvent"/>
        /// </summary>
        ///
        /// <value>The y-coordinate of this <see cref="TouchEvent"/></value>
        public int Y { get; protected set; }

        /// <summary>
        /// Gets the event arguments.
        /// </summary>
        /// <value>The event arguments.</value>
        public EventArgs Args { get; set; }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="TouchEvent"/> class.</summary>
        /// <param name="type">       The type.</param>
        /// <param name="id">         Identifier for the.</param>
        /// <param name="x">          Designates the x coordinate.</param>
        /// <param name="y">          Designates the y coordinate.</param>
        /// <param name="args">       The arguments.</param>
        public TouchEvent(TouchAction type, int id, int x, int y, EventArgs args)
        {
            // Values are assigned without validation, so negative coordinates and a null args
            // object are kept as given.
            Action = type;
            Id = id;
            X = x;
            Y = y;
            Args = args;
        }

        #endregion
    }
}
