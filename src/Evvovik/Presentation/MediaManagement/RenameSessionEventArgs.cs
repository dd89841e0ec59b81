using System;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Returned after a session has been successfully renamed.
    /// </summary>
    public class RenameSessionEventArgs : EventArgs
    {
        /// <summary>
        /// The session guid of the session renamed.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The new title.
        /// </summary>
        public string Title { get; set; }
    }
}
