/*
 * Extends the frame view model for 3D volume frames with mesh opacity and bone value shift, each
 * with a range and a visibility. Opacity is shown only while the model has a mesh, and the shift
 * only while it has a volume. Every model change re-announces all six properties, so the
 * visibilities are re-evaluated on any change the model reports.
 */
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class ObjectBrowserMediaFrameVol3DViewModel : ObjectBrowserMediaFrameViewModel
    {
        /// <summary>
        /// Typed copy of the model, since the base class keeps it privately as IMediaFrameModel.
        /// </summary>
        private readonly IMediaFrameVol3DModel _mediaFrameModel;

        public ObjectBrowserMediaFrameVol3DViewModel(IMediaFrameVol3DModel mediaFrameModel, IMediaWorkspaceModel currentMediaWorkspace, IUIDispatcherContext uiDispatcher) : base(mediaFrameModel, currentMediaWorkspace, uiDispatcher)
        {
            _mediaFrameModel = mediaFrameModel;
        }


        public double Opacity
        {
            get
            {
                return _mediaFrameModel.MeshOpacity;
            }
            set
            {
                // As with the base setters, nothing is raised here; the new value reaches the view
                // through the model's PropertyChanged and Refresh.
                _mediaFrameModel.MeshOpacity = value;
            }
        }

        public RangeWithDefault<double> OpacityRange
        {
            get
            {
                return _mediaFrameModel.MeshOpacityRange;
            }
        }

        public Visibility OpacityVisibility
        {
            get
            {
                return _mediaFrameModel.Mesh == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public double BoneValueShift
        {
            get
            {
                return _mediaFrameModel.BoneValueShift;
            }
            set
            {
                _mediaFrameModel.BoneValueShift = value;
            }
        }

        public RangeWithDefault<double> BoneValueShiftRange
        {
            get
            {
                return _mediaFrameModel.BoneValueShiftRange;
            }
        }

        public Visibility BoneValueShiftVisibility
        {
            get
            {
                return _mediaFrameModel.Volume == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        protected override void Refresh(string propertyName)
        {
            // Base handling runs first, then all six are raised whatever property changed,
            // including names the base ignores.
            base.Refresh(propertyName);
            RaisePropertyChanged(() => Opacity);
            RaisePropertyChanged(() => OpacityRange);
            RaisePropertyChanged(() => OpacityVisibility);
            RaisePropertyChanged(() => BoneValueShift);
            RaisePropertyChanged(() => BoneValueShiftRange);
            RaisePropertyChanged(() => BoneValueShiftVisibility);
        }
    }
}
