namespace VelnoLin.Business.MediaManagement.Viewset
{
    using VelnoLin.Data.Dto.Viewsets;

    /// <summary>
    /// Holds a view box before and after a change; neither setter checks for equality, so every
    /// assignment replaces the stored value.
    /// </summary>
    internal class ViewboxContainer
    {
        private ViewBoxDto? newViewbox;
        private ViewBoxDto? oldViewbox;

        /// <summary>
        /// Gets or sets the new viewbox.
        /// </summary>
        public ViewBoxDto? NewViewbox
        {
            get
            {
                return this.newViewbox;
            }

            set
            {
                this.newViewbox = value;
            }
        }

        /// <summary>
        /// Gets or sets the old viewbox.
        /// </summary>
        public ViewBoxDto? OldViewbox
        {
            get
            {
                return this.oldViewbox;
            }

            set
            {
                this.oldViewbox = value;
            }
        }
    }
}
