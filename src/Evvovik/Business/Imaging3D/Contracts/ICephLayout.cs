using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Ceph layout: a ceph projection and a slice, whose orientations tell the frontal from the lateral mode.
    /// </summary>
    public interface ICephLayout : IImaging3DLayout
    {
        IMediaFrameVolSliceProjection CephVolume { get; }

        IMediaFrameVolSliceProjection SliceVolume { get; }

        OrientedRectangle CephOrientation { get; }

        OrientedRectangle SliceOrientation { get; }
    }
}
