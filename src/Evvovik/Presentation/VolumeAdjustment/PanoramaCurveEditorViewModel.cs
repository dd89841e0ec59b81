using System.Collections.Generic;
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
    /// z axis; setting it gives the panorama frame a region with the same curve, turned. The curve is one of the
    /// model's presets (PanoramaCurve names the one that the current control points match, null for none; choosing one
    /// loads its spline), shown in the model's panorama and axial frames.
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
            PanoramaFrame = mediaFrameViewModelFactory.CreateViewModel(model.MediaFramePanoramaModel);
            AxialFrame = mediaFrameViewModelFactory.CreateViewModel(model.MediaFrameVolumeAxialModel);

            // A region set on the frame, here, by a preset or by the frame's own interaction, shows as a new Rotation
            // and curve.
            _changeListener.Attach(PanoramaRegionFrame, () => PanoramaRegionFrame.EffectivePanoramaRegion,
                () =>
                {
                    RaisePropertyChanged(() => Rotation);
                    RaisePropertyChanged(nameof(PanoramaCurve));
                });
        }

        public IMediaFrameViewModel PanoramaFrame { get; }

        public IMediaFrameViewModel AxialFrame { get; }

        public IEnumerable<string> PanoramaCurveNames => _model.PanoramaCurveNames;

        public string PanoramaCurve
        {
            get { return _model.GetPresetNameFromCurrentControlPoints(); }
            set
            {
                // A curve that matches no preset shows as none chosen; that choice loads nothing.
                if (value != null)
                    _model.LoadAndSetSpline(value);
            }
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
