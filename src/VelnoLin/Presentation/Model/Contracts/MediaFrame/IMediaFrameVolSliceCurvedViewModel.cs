namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>
    /// The view model of a slice across the panoramic curve.
    /// </summary>
    public interface IMediaFrameVolSliceCurvedViewModel : IMediaFrameViewModelVolSliceProjection
    {
        /// <summary>
        /// The thickness of the panoramic curve's slab, whose bounds the slice shows.
        /// </summary>
        double BoundingThickness { get; set; }
    }
}
