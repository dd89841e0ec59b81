/*
 * Slice projection view model with a settable Thickness value.
 */
namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IMediaFrameVolThickSliceViewModel : IMediaFrameViewModelVolSliceProjection
    {
        double Thickness { get; set; }
    }
}
