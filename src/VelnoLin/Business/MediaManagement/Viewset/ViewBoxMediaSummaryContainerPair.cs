namespace VelnoLin.Business.MediaManagement.Viewset
{
    using System.Collections.Generic;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Data.Dto.Viewsets;

    /// <summary>
    /// Pairs a view box with every media summary container that could hold its image.
    /// </summary>
    internal class ViewBoxMediaSummaryContainerPair
    {
        private List<IMediaSummaryContainer> allPossibleContainersOfViewbox;

        private ViewBoxDto? viewbox;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewBoxMediaSummaryContainerPair" /> class. 
        /// </summary>
        /// <param name="viewbox">Gets or sets the viewbox.</param>
        /// <param name="allPossibleContainersOfViewbox">Gets or sets the list of all media summary containers which could be used for this viewbox.</param>
        public ViewBoxMediaSummaryContainerPair(ViewBoxDto viewbox, List<IMediaSummaryContainer> allPossibleContainersOfViewbox)
        {
            // Gives the field a value before the property assignment below, so it is never null
            // even while the constructor runs.
            this.allPossibleContainersOfViewbox = new List<IMediaSummaryContainer>();

            this.Viewbox = viewbox;
            // The caller's list is stored as is, so later changes the caller makes to it show up
            // here; a null argument is accepted and replaces the empty list.
            this.AllPossibleContainersOfViewbox = allPossibleContainersOfViewbox;
        }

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
                // No null check, so the non-nullable list can still be set to null at runtime.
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
                if (this.viewbox == value)
                {
                    return;
                }

                this.viewbox = value;
            }
        }
    }
}
