/*
 * Exposes a raster-image media frame to the UI by forwarding rotation, mirroring and lookup-table
 * state from the frame model and keeping a current raster image in step with the model's image
 * source. When the base class swaps the model, OnModelChanged moves the property-changed
 * subscription to the new model. OnModelChangedAttachListener caches the image source when it is a
 * filtered raster source, reads its image and subscribes to its change event. A later ImageSource
 * change on the model repeats that swap in HandleModelPropertyChanged, and closing or detaching
 * drops the cached source's subscription.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaAspectes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    public class MediaFrameRasterImageViewModel : MediaFrameViewModelBase, IMediaFrameRasterImageViewModel
    {
        /// <summary>
        /// Kept so that RasterImageChanged is unsubscribed from the same source it was added to;
        /// null when no raster model is set or its image source is not a filtered raster source.
        /// </summary>
        private IFilteredRasterImageSource? _filteredRasterImageSource;
        private IFenterixRasterImage? _rasterImage;
        /// <summary>
        /// Returned unchanged through AnnotationAdapterDIArgsFactory.
        /// </summary>
        private readonly Func<AnnotationAdapterDIArgs> annotationAdapterDiArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameRasterImageViewModel"/> class.
        /// </summary>
        public MediaFrameRasterImageViewModel(MediaFrameViewModelBaseDIArgs diArgs) : base(diArgs)
        {
            // The commands are built once, but their handlers read RasterImageModel at call time,
            // so they follow model swaps without being rebuilt.
            RotateCommand = new FenterixUICommand<double>(Rotate, CanRotate);
            MirroringCommand = new FenterixUICommand<AxisAligned2DMirroring>(AddMirroring, CanAddMirroring);
            annotationAdapterDiArgs = diArgs.AnnotationAdapterDIArgs;
        }

        /// <inheritdoc />
        public Func<AnnotationAdapterDIArgs> AnnotationAdapterDIArgsFactory => annotationAdapterDiArgs;

        #region Rotatable
        /// <inheritdoc />
        public double Rotation
        {
            // Requires Model to be an IMediaFrameRasterImageModel; with a null or other model this
            // access throws.
            get => RasterImageModel!.Rotation;
            set => RasterImageModel!.SetRotationAngle(value);
        }

        /// <inheritdoc />
        public IFenterixUICommand<double> RotateCommand { get; }
        #endregion

        #region Mirrorable
        /// <inheritdoc />
        public AxisAligned2DMirroring Mirroring
        {
            get => RasterImageModel!.Mirroring;
            set => RasterImageModel!.SetMirroring(value);
        }

        /// <inheritdoc />
        public IFenterixUICommand<AxisAligned2DMirroring> MirroringCommand { get; }
        #endregion

        #region DataMembers
        /// <inheritdoc />
        public IFenterixRasterImage? RasterImage
        {
            get => _rasterImage;
            // The private setter means the value only comes from UpdateImage or from the clearing
            // in OnModelChanged.
            private set => CompareSetRaiseProperty(ref _rasterImage, value, () => RasterImage);
        }

        /// <inheritdoc />
        public LUTWrapper? EffectiveLUT => RasterImageModel?.EffectiveLUT != null ? new LUTWrapper(RasterImageModel.EffectiveLUT) : null;

        /// <summary>
        /// Null both when Model is null and when it is another kind of frame model, which turns
        /// every ?. call below into a no-op for non-raster frames.
        /// </summary>
        private IMediaFrameRasterImageModel? RasterImageModel => Model as IMediaFrameRasterImageModel;
        #endregion

        #region Methods
        protected override void OnModelChanged(IMediaFrameModel? oldModel)
        {
            base.OnModelChanged(oldModel);

            if (oldModel != null)
            {
                // Removing a handler that was never added to a .NET event has no effect, so this
                // is done for any old model, raster or not.
                oldModel.PropertyChanged -= HandleModelPropertyChanged;
            }

            if (RasterImageModel != null)
            {
                RasterImageModel.PropertyChanged += HandleModelPropertyChanged;
            }
            else
            {
                // For a raster model the image is instead set later, in
                // OnModelChangedAttachListener.
                RasterImage = null;
            }
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);

            // Non-raster models get only the listeners attached by the base class.
            if (RasterImageModel == null)
            {
                return;
            }

            listener.AttachPassThrough(RasterImageModel, i => i.Rotation, this);
            listener.AttachPassThrough(RasterImageModel, i => i.Mirroring, this);
            listener.AttachPassThrough(RasterImageModel, i => i.EffectiveLUT, this);

            _filteredRasterImageSource = RasterImageModel.ImageSource as IFilteredRasterImageSource;

            // The image is read before subscribing, so the view model starts with the source's
            // current image; with no filtered source this sets RasterImage to null.
            UpdateImage();

            if (_filteredRasterImageSource != null)
            {
                _filteredRasterImageSource.RasterImageChanged += UpdateImage;
            }
        }

        protected override void OnModelClosing(object sender, EventArgs eventArgs)
        {
            if (_filteredRasterImageSource != null)
            {
                _filteredRasterImageSource.RasterImageChanged -= UpdateImage;
            }

            base.OnModelClosing(sender, eventArgs);
        }

        /// <summary>
        /// Closing and detaching both remove the same handler; a second removal finds nothing and
        /// does nothing.
        /// </summary>
        protected override void DetachEvents(INotifyPropertyChanged mediaFrameModel)
        {
            if (_filteredRasterImageSource != null)
            {
                _filteredRasterImageSource.RasterImageChanged -= UpdateImage;
            }

            base.DetachEvents(mediaFrameModel);
        }

        private void UpdateImage()
        {
            // The value logged is the image before the assignment below.
            Logger.DebugFormat("UpdateImage called, RasterImage: {0}", RasterImage);
            RasterImage = _filteredRasterImageSource?.RasterImage;
        }

        private void HandleModelPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // Only ImageSource changes raised by a raster model are handled; all other
                // property names leave the method without action.
                case nameof(IMediaFrameRasterImageModel.ImageSource) when sender is IMediaFrameRasterImageModel:
                    // The reference comparison skips resubscribing when the same source is
                    // announced again; the steps unsubscribe, replace, read, subscribe follow the
                    // order used in OnModelChangedAttachListener.
                    if (_filteredRasterImageSource != RasterImageModel?.ImageSource as IFilteredRasterImageSource)
                    {
                        if (_filteredRasterImageSource != null)
                        {
                            _filteredRasterImageSource.RasterImageChanged -= UpdateImage;
                        }

                        _filteredRasterImageSource = RasterImageModel?.ImageSource as IFilteredRasterImageSource;

                        UpdateImage();

                        if (_filteredRasterImageSource != null)
                        {
                            _filteredRasterImageSource.RasterImageChanged += UpdateImage;
                        }
                    }

                    break;
            }
        }

        private void Rotate(double degrees)
        {
            RasterImageModel?.RotateByAngle(degrees);
        }

        private bool CanRotate(double degrees)
        {
            // With no raster model the command reports false instead of throwing, so the UI shows
            // it disabled.
            return RasterImageModel?.CanRotateByAngle(degrees) ?? false;
        }

        private void AddMirroring(AxisAligned2DMirroring mirroring)
        {
            RasterImageModel?.Mirror(mirroring);
        }

        private bool CanAddMirroring(AxisAligned2DMirroring mirroring)
        {
            return RasterImageModel?.CanMirror(mirroring) ?? false;
        }
        #endregion
    }
}
