using System;

namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Event data carrying the settings section the event refers to.
    /// </summary>
    public class SectionEventArgs : EventArgs
    {
        private ISection _section;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SectionEventArgs" /> class.
        /// </summary>
        /// <param name="section">The section.</param>
        public SectionEventArgs(ISection section)
        {
            _section = section;
        }

        /// <summary>
        ///     Gets the section.
        /// </summary>
        /// <value>The section.</value>
        public ISection Section => _section;
    }
}
