using System.Linq;

namespace VelnoLin.Presentation.Controls.ObjectInspection
{
    /// <summary>
    /// Represents an exception thrown while retrieving a property
    /// value from an object.
    /// </summary>
    class PropertyGetError
    {
        #region Public Constructors

        public PropertyGetError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Kept as plain text, not the exception, so the tree can show a failed read as an ordinary
        /// value.
        /// </summary>
        public string ErrorMessage
        {
            get;
            private set;
        }

        #endregion



        #region Overridden Methods

        /// <summary>
        /// Shows as "Error: " plus the message, e.g. "Error: Object reference not set".
        /// </summary>
        public override string ToString()
        {
            return "Error: " + ErrorMessage;
        }

        #endregion

    }

}
