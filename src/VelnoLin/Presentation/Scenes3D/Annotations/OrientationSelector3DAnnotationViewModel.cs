using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class OrientationSelector3DAnnotationViewModel : ViewModelBase<IOrientationSelector3DAnnotationModel>
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly IMediaFrameVol3DModel _mediaFrame;
        double _orientationLogoWidth, _orientationLogoHeight;
        private Rotation _rotation;

        public OrientationSelector3DAnnotationViewModel(IMediaFrameVol3DModel mediaFrame, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _mediaFrame = mediaFrame;

            // Unscaled base size, kept until a model supplies VisualElementScale.
            _orientationLogoHeight = _orientationLogoWidth = 60;

            // Uses the setter rather than the field, so the initial value also goes through the
            // write-back to the frame.
            Rotation = _mediaFrame.Rotation;
            _notifyPropertyChangedListener.Attach(_mediaFrame, x => x.Rotation, () =>
            {
                Rotation = _mediaFrame.Rotation;
            });
        }

        public Rotation Rotation
        {
            get => _rotation;
            set => CompareSetRaiseProperty(ref _rotation, value,
                () => { },
                () =>
                {
                    // Pushes the value back to the volume frame, so a rotation chosen in the
                    // selector turns the viewed volume.
                    _mediaFrame.Rotation = _rotation;
                }, () => Rotation);
        }

        /// <summary>
        /// height of the element containing the transform group images.
        /// </summary>
        public double OrientationLogoHeight
        {
            get => _orientationLogoHeight;
            set => CompareSetRaiseProperty(ref _orientationLogoHeight, value, () => OrientationLogoHeight);
        }

        /// <summary>
        /// width of the element containing the transform group images.
        /// </summary>
        public double OrientationLogoWidth
        {
            get => _orientationLogoWidth;
            set => CompareSetRaiseProperty(ref _orientationLogoWidth, value, () => OrientationLogoWidth);
        }

        /// <summary>
        /// Handles when the domain model is changed.
        /// </summary>
        protected override void ModelChanged(IOrientationSelector3DAnnotationModel? oldModel, IOrientationSelector3DAnnotationModel? newModel)
        {
            // Listeners should always be detached explicitly in the ui element.
            // This is an extra backup in the event that we missed
            oldModel?.InvokeOnInstanceIfNotNull(x => _notifyPropertyChangedListener.Detach(x));

            // Attach property changed listeners to domain model props
            newModel?.InvokeOnInstanceIfNotNull(x =>
            {
                // Rescales the logo whenever the annotation's display scale changes.
                _notifyPropertyChangedListener.Attach(x, y => y.VisualElementScale, () => ResizeScaleIndicatorSize());
            });

            // Initilaise the display
            if (newModel != null)
            {
                ResizeScaleIndicatorSize();
            }
        }

        void ResizeScaleIndicatorSize()
        {
            // Called only when a model is set or its scale changes, so Model is non-null here. The
            // logo stays square at 60 times the scale; for example, a scale of 1.5 gives 90 by 90.
            OrientationLogoHeight = OrientationLogoWidth = 60 * base.Model!.VisualElementScale;
        }
    }
}
