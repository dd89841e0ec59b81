/*
 * Keeps BoundingThickness in step with the thickness of the panorama curve on the model's volume,
 * for a curved volume slice frame. The value is read once each time the model changes, and again
 * whenever the attached listener reports a change to the volume's PanoramaCurve. Both paths go
 * through UpdatePanoramaRegionProperties.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <inheritdoc cref="IMediaFrameVolSliceCurvedViewModel" />
    public class MediaFrameVolSliceCurvedViewModel : MediaFrameViewModelVolSliceProjection, IMediaFrameVolSliceCurvedViewModel
    {
        private double _boundingThickness;

        /// <inheritdoc />
        public MediaFrameVolSliceCurvedViewModel(MediaFrameViewModelBaseDIArgs diArgs) : base(diArgs)
        {
        }

        /// <inheritdoc />
        public double BoundingThickness
        {
            get => _boundingThickness;
            // Set through CompareSetRaiseProperty, so bindings on BoundingThickness are notified
            // of updates.
            set => CompareSetRaiseProperty(ref _boundingThickness, value, () => BoundingThickness);
        }

        /// <summary>
        /// Null when Model is not a curved slice model; the members below apply ! to it, so they
        /// expect a curved model.
        /// </summary>
        private IMediaFrameVolSliceCurvedModel? MediaFrameVolSliceCurvedModel => Model as IMediaFrameVolSliceCurvedModel;

        /// <inheritdoc />
        protected override void OnModelChanged(IMediaFrameModel? oldMediaFrameModel)
        {
            base.OnModelChanged(oldMediaFrameModel);
            UpdatePanoramaRegionProperties();
        }

        /// <inheritdoc />
        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);

            // Re-reads the thickness whenever the volume's PanoramaCurve changes.
            listener.Attach(((IMediaFrameVolProjection)MediaFrameVolSliceCurvedModel!).Volume,
                volume => volume.PanoramaCurve,
                UpdatePanoramaRegionProperties);
        }

        private void UpdatePanoramaRegionProperties()
        {
            // Throws NullReferenceException if Model is not a curved slice model.
            BoundingThickness = ((IMediaFrameVolProjection)MediaFrameVolSliceCurvedModel!).Volume.PanoramaCurve.Thickness;
        }
    }
}
