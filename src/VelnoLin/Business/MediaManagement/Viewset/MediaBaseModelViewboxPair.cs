/*
 * Couples one media model with one view box DTO as a plain mutable holder; neither property is
 * validated or required to be set.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Business.MediaManagement.Viewset
{
    /// @cond PRIVATE
    internal class MediaBaseModelViewboxPair
    {
        public IMediaBaseModel MediaBaseModel { get; set; }
        public ViewBoxDto Viewbox { get; set; }
    }
    /// @endcond
}
