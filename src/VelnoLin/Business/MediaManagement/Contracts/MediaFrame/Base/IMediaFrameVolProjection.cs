using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Types;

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

        /// <summary>
        /// The transformation the volume is viewed through, set by the tilt and panorama editors; null for the
        /// default.
        /// </summary>
        Pose3D CustomVolumeViewTransformation { get; set; }

        /// <summary>
        /// The transformation the volume is viewed through without a custom one: the patient's pose.
        /// </summary>
        Pose3D DefaultVolumeViewTransformation { get; }

        /// <summary>
        /// The custom transformation while one is set, otherwise the default.
        /// </summary>
        Pose3D EffectiveVolumeViewTransformation { get; }
    }
}
