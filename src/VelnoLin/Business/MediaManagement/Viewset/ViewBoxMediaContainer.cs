/*
 * Groups one media item with a new and an old viewbox, so callers can carry both viewbox states
 * for that media side by side.
 */
namespace VelnoLin.Business.MediaManagement.Viewset
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Data.Dto.Viewsets;

    internal class ViewBoxMediaContainer
    {
        private IMediaBaseModel? media;
        /// <summary>
        /// NewViewbox and OldViewbox are independent, since neither setter touches the other field,
        /// so callers decide which value counts as old and which as new.
        /// </summary>
        private ViewBoxDto? newViewbox;
        private ViewBoxDto? oldViewbox;

        /// <summary>
        /// Gets or sets the media.
        /// </summary>
        public IMediaBaseModel? Media
        {
            get
            {
                return this.media;
            }

            set
            {
                // All three setters return early on a value equal to the current one by ==. With
                // reference equality nothing changes; with an overloaded == on the type, the
                // stored instance is kept rather than replaced.
                if (this.media == value)
                {
                    return;
                }

                this.media = value;
            }
        }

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
                if (this.newViewbox == value)
                {
                    return;
                }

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
                if (this.oldViewbox == value)
                {
                    return;
                }

                this.oldViewbox = value;
            }
        }
    }
}
