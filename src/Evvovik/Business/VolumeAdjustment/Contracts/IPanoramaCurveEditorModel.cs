using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.VolumeAdjustment.Contracts
{
    /// <summary>
    /// The panorama curve step: the panorama and axial frames of a volume and the curve presets.
    /// </summary>
    public interface IPanoramaCurveEditorModel
    {
        IEnumerable<string> PanoramaCurveNames { get; }

        IMediaFrameVolPanoramaModel MediaFramePanoramaModel { get; }

        IMediaFrameVolSliceProjection MediaFrameVolumeAxialModel { get; }

        bool IsModified { get; }

        string GetPresetNameFromCurrentControlPoints();

        void LoadAndSetSpline(string name);
    }
}
