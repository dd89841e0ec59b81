/*
 * Holds a media base root and a viewbox together as a plain mutable pair with no other logic.
 */
namespace VelnoLin.Business.MediaManagement.Viewset
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Data.Dto.Viewsets;

    internal class MediaBaseRootViewboxPair
    {
        private IMediaBaseModelRoot? mediaBaseRoot;
        private ViewBoxDto? viewbox;

        public IMediaBaseModelRoot? MediaBaseRoot
        {
            get
            {
                return this.mediaBaseRoot;
            }

            set
            {
                this.mediaBaseRoot = value;
            }
        }

        public ViewBoxDto? Viewbox
        {
            get
            {
                return this.viewbox;
            }

            set
            {
                // A viewbox that compares equal by == returns before assignment. If ViewBoxDto
                // overloads that operator, an equal but separate instance is not stored and the
                // earlier one stays.
                if (this.viewbox == value)
                {
                    return;
                }

                this.viewbox = value;
            }
        }
    }
}
