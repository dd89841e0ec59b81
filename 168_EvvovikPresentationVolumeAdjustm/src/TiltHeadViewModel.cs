using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// View model of the tilt head step: it hands the view's adjustment flag to the model and passes the model's
    /// changes of it on to the view.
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
            _talkThroughListener.AttachPassThrough(_model, m => m.IsAdjustmentInProgress, this);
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
