using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <inheritdoc cref="IMediaFrameVolSliceViewModel" />
    public class MediaFrameVolSliceViewModel : MediaFrameViewModelVolSliceProjection, IMediaFrameVolSliceViewModel
    {
        /// <inheritdoc />
        public MediaFrameVolSliceViewModel(MediaFrameViewModelBaseDIArgs diArgs) : base(diArgs)
        {
        }
    }
}
