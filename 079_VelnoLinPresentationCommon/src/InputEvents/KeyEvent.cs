using System.Windows.Input;

namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>Event that happens when a Key is pressed.</summary>
    public class KeyEvent : InputEvent
    {
        #region Members

        /// <summary>
        /// Gets the event arguments.
        /// </summary>
        ///
        /// <value>
        /// The event arguments.
        /// </value>
        public KeyEventArgs EventArgs
        {
            // Setters are private and no constructor is declared, so outside code never sets these
            // values.
            get;
            private set;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        ///
        /// <value>
        /// The key.
        /// </value>
        public Key Key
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
        public KeyEventType Type
        {
            get;
            private set;
        }

        #endregion
    }
}
