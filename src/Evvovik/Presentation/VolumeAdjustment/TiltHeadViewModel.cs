using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// View model of the tilt head step: it shows the model's two ceph projections, turns the model's tilt correction
    /// by the view's angle, hands the view's adjustment flag to the model and passes the model's changes of it on to the
    /// view.
    /// </summary>
    public class TiltHeadViewModel : NotifyPropertyChangedBase, ITiltHeadViewModel
    {
        private readonly ITiltHeadModel _model;
        private readonly INotifyPropertyChangedTalkThroughListener _talkThroughListener;

        public TiltHeadViewModel(ITiltHeadModel model, IMediaFrameViewModelFactory mediaFrameViewModelFactory,
            INotifyPropertyChangedTalkThroughListener talkThroughListener)
        {
            _model = model;
            _talkThroughListener = talkThroughListener;
            CephApFrame = mediaFrameViewModelFactory.CreateViewModel(model.CephApModel);
            CephLateralFrame = mediaFrameViewModelFactory.CreateViewModel(model.CephLateralModel);
            _talkThroughListener.AttachPassThrough(_model, m => m.IsAdjustmentInProgress, this);
        }

        public IMediaFrameViewModel CephApFrame { get; }

        public IMediaFrameViewModel CephLateralFrame { get; }

        /// <summary>
        /// The tilt in the frontal (ceph AP) view in degrees: the correction's rotation around the y axis, the
        /// frontal view's depth axis; the correction's other rotations and its translation stay.
        /// </summary>
        public double Angle
        {
            get { return _model.TiltCorrection.Pitch.ToDegrees(); }
            set
            {
                var tilt = _model.TiltCorrection;
                _model.TiltCorrection = new Pose3D(tilt.Roll, value.ToRadians(), tilt.Yaw, tilt.X, tilt.Y, tilt.Z);
            }
        }

        public bool IsAdjustmentInProgress
        {
            get { return _model.IsAdjustmentInProgress; }
            set { _model.IsAdjustmentInProgress = value; }
        }

        public void Dispose()
        {
            _talkThroughListener.DetachAll();
        }
    }
}
