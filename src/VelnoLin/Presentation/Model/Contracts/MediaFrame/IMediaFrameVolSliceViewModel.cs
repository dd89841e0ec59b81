namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>
    /// The view model of a thin volume slice.
    /// </summary>
    public interface IMediaFrameVolSliceViewModel : IMediaFrameViewModelVolSliceProjection
    {
    }
}
