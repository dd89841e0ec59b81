/*
 * Couples a raster image container with a viewbox in one mutable holder with no behaviour of its
 * own.
 */
namespace VelnoLin.Business.MediaManagement.Viewset
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Data.Dto.Viewsets;

    internal class ViewboxRasterImageContainerPair
    {
        private IRasterImageContainer? rasterImageContainer;
        private ViewBoxDto? viewbox;

        public IRasterImageContainer? RasterImageContainer
        {
            get
            {
                return this.rasterImageContainer;
            }

            set
            {
                this.rasterImageContainer = value;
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
                // A viewbox equal by == returns before assignment, so if ViewBoxDto overloads that
                // operator, an equal but distinct instance never replaces the stored one. The
                // container setter has no such check.
                if (this.viewbox == value)
                {
                    return;
                }

                this.viewbox = value;
            }
        }
    }
}
