namespace VelnoLin.Business.MediaManagement.Viewset
{
    using System.Collections.Generic;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Data.Dto.Viewsets;

    /// <summary>
    /// Same data as ViewBoxMediaSummaryContainerPair, but without a constructor.
    /// </summary>
    internal class ViewboxPossibleContainersPair
    {
        /// <summary>
        /// Nothing initialises this field, so the list is null until the setter is called.
        /// </summary>
        private List<IMediaSummaryContainer> allPossibleContainersOfViewbox;

        private ViewBoxDto? viewbox;

        /// <summary>
        /// Gets or sets the list of all media summary containers which could be used for this viewboxes
        /// </summary>
        public List<IMediaSummaryContainer> AllPossibleContainersOfViewbox
        {
            get
            {
                return this.allPossibleContainersOfViewbox;
            }

            set
            {
                // The given list is stored by reference and is not copied.
                this.allPossibleContainersOfViewbox = value;
            }
        }

        /// <summary>
        /// Gets or sets the viewbox.
        /// </summary>
        public ViewBoxDto? Viewbox
        {
            get
            {
                return this.viewbox;
            }

            set
            {
                this.viewbox = value;
            }
        }
    }
}
