using System.Windows.Input;

namespace VelnoLin.Presentation.Common.InputEvents
{
    /// <summary>Event that happens when a Key is pressed.</summary>
    public class KeyEvent : InputEvent
    {
        #region Constructors

        /// <summary>Constructor.</summary>
        /// <param name="type">The type.</param>
        /// <param name="key"> The key.</param>
        /// <param name="args">The WPF event arguments.</param>
        public KeyEvent(KeyEventType type, Key key, KeyEventArgs args)
        {
            Type = type;
            Key = key;
            EventArgs = args;
        }

        #endregion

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
