using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Frame that shows a projection of a volume.
    /// </summary>
    public interface IMediaFrameVolProjection : IMediaFrameModel
    {
        /// <summary>
        /// The kind of projection this frame renders.
        /// </summary>
        VolumeProjectionType ProjectionType { get; }

        /// <summary>
        /// The volume being projected.
        /// </summary>
        IVolumeModel Volume { get; }
    }
}
