/*
 * Extends the frame view model for slice projections with two rotation angles, U and V, their
 * ranges, and visibilities decided by CapabilityConfiguration. Each angle setter writes a whole
 * new rotation back to the model, and every model change re-announces all four rotation
 * properties.
 */
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class ObjectBrowserMediaFrameVolSliceProjectionViewModel : ObjectBrowserMediaFrameViewModel
    {
        /// <summary>
        /// Kept with the narrower type because the base class holds the model privately as
        /// IMediaFrameModel.
        /// </summary>
        private readonly IMediaFrameVolSliceProjection _mediaFrameModel;

        public ObjectBrowserMediaFrameVolSliceProjectionViewModel(IMediaFrameVolSliceProjection mediaFrameModel, IMediaWorkspaceModel currentMediaWorkspace, IUIDispatcherContext uiDispatcher) : base(mediaFrameModel, currentMediaWorkspace, uiDispatcher)
        {
            _mediaFrameModel       = mediaFrameModel;
            // Visibilities are decided once at construction and are not re-announced by Refresh,
            // so a later capability change does not reach the view.
            RotationUVisibility    = CapabilityConfiguration.CanRotateByU(currentMediaWorkspace, mediaFrameModel) ? Visibility.Visible : Visibility.Collapsed;
            RotationVVisibility    = CapabilityConfiguration.CanRotateByV(currentMediaWorkspace, mediaFrameModel) ? Visibility.Visible : Visibility.Collapsed;
        }

        public double RotationAngleU
        {
            get
            {
                return _mediaFrameModel.Rotation.U;
            }
            set
            {
                // The rotation is replaced as a whole: the current value passes through SetU with
                // the new angle and the result is assigned to the model.
                _mediaFrameModel.Rotation = _mediaFrameModel.Rotation.SetU(value);
            }
        }
        
        public RangeWithDefault<double> RotationAngleURange
        {
            get
            {
                return _mediaFrameModel.RotationRange.URange;
            }
        }

        public Visibility RotationUVisibility { get; private set; }

        public double RotationAngleV
        {
            get
            {
                return _mediaFrameModel.Rotation.V;
            }
            set
            {
                _mediaFrameModel.Rotation = _mediaFrameModel.Rotation.SetV(value);
            }
        }

        public RangeWithDefault<double> RotationAngleVRange
        {
            get
            {
                return _mediaFrameModel.RotationRange.VRange;
            }
        }

        public Visibility RotationVVisibility { get; private set; }

        protected override void Refresh(string propertyName)
        {
            base.Refresh(propertyName);
            // These four are raised after the base handling for every change, whatever its name,
            // so a gamma change also refreshes the angles.
            RaisePropertyChanged(() => RotationAngleU);
            RaisePropertyChanged(() => RotationAngleURange);
            RaisePropertyChanged(() => RotationAngleV);
            RaisePropertyChanged(() => RotationAngleVRange);
        }
    }
}
