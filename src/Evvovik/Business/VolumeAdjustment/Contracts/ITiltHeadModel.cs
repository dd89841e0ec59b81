using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.VolumeAdjustment.Contracts
{
    /// <summary>
    /// The tilt head step: one tilt correction of a volume, shown on its slice, perspective and ceph frames.
    /// </summary>
    public interface ITiltHeadModel : INotifyPropertyChanged
    {
        IMediaFrameVolSliceProjection CephApModel { get; }

        IMediaFrameVolSliceProjection CephLateralModel { get; }

        IMediaFrameVol3DModel PerspectiveModel { get; }

        IMediaFrameVolSliceProjection CoronalModel { get; }

        IMediaFrameVolSliceProjection SagittalModel { get; }

        IMediaFrameVolSliceProjection AxialModel { get; }

        Pose3D TiltCorrection { get; set; }

        Pose3D InitialTiltCorrection { get; }

        bool IsModified { get; }

        bool IsAdjustmentInProgress { get; set; }

        bool IsGridVisible { get; set; }

        void UpdateCephValues();
    }
}
