namespace VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes
{
    /// <summary>
    /// The view of a raster image frame.
    /// </summary>
    public interface IMediaFrameRasterImageView : IMediaFrameViewBase
    {
    }

    /// <summary>
    /// The view of a thin slice of a volume.
    /// </summary>
    public interface IMediaFrameVolSliceView : IMediaFrameViewBase
    {
    }

    /// <summary>
    /// The three-dimensional view of a volume.
    /// </summary>
    public interface IMediaFrameVol3DView : IMediaFrameViewBase
    {
    }
}
