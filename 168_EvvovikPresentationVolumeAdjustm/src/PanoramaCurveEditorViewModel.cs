using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// View model of the panorama curve step. Rotation is the rotation of the panorama region's spline around the
    /// z axis; setting it gives the panorama frame a region with the same curve, turned.
    /// </summary>
    public class PanoramaCurveEditorViewModel : NotifyPropertyChangedBase, IPanoramaCurveEditorViewModel
    {
        private readonly IPanoramaCurveEditorModel _model;
        private readonly INotifyPropertyChangedListener _changeListener;

        public PanoramaCurveEditorViewModel(IPanoramaCurveEditorModel model, ISplineComputationFactory splineComputationFactory,
            ILoggerService loggerService, IMediaFrameViewModelFactory mediaFrameViewModelFactory, IFenterixEventAggregator eventAggregator,
            INotifyPropertyChangedListener changeListener)
        {
            _model = model;
            _changeListener = changeListener;

            // A region set on the frame, here or by the frame's own interaction, shows as a new Rotation.
            _changeListener.Attach(PanoramaRegionFrame, () => PanoramaRegionFrame.EffectivePanoramaRegion,
                () => RaisePropertyChanged(() => Rotation));
        }

        public double Rotation
        {
            get { return PanoramaRegionFrame.EffectivePanoramaRegion.Spline.RotationZ; }
            set
            {
                var region = PanoramaRegionFrame.EffectivePanoramaRegion;
                if (region.Spline.RotationZ.Equals(value))
                    return;
                PanoramaRegionFrame.CustomPanoramaRegion = new PanoramaRegion(region.Up, region.Thickness, region.Height,
                    new FenterixSpline(region.Spline.ControlPoints, value, region.Spline.TranslationXY), region.SplineRoiOffset);
            }
        }

        private IMediaFramePanoramaRegionVolProjection PanoramaRegionFrame => _model.MediaFramePanoramaModel;

        public void Dispose()
        {
            _changeListener.DetachAll();
        }
    }
}
