using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Galaxis layout: panorama, TSA and LSA slices, and the panorama inspector.
    /// </summary>
    public interface IGalaxisLayout : IImaging3DLayout
    {
        IMediaFrameVolSliceCurvedModel TsaVolume { get; }

        IMediaFrameVolSliceCurvedModel LsaVolume { get; }

        IMediaFrameVolPanoramaModel PanoramaVolume { get; }

        IMediaFrameVolPanoramaModel PanoramaInspector { get; }

        ISplineComputation DefaultSplineComputation { get; set; }
    }
}
