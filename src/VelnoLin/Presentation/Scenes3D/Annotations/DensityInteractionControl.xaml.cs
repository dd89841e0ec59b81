/*
 * A WPF user control that shows the luminosity at a pointer position over a media frame, both as a
 * raw value and as a fraction of the provider's maximum. The constructor gets a density provider
 * from the model's mixin store, registers a completion callback and then binds the XAML to itself.
 * RefreshValues maps a frame position into projection space, stores it and recomputes only when
 * the provider accepts it. The completion callback repeats that check with the last stored
 * position and announces IsComputationFinished. Dispose unregisters the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Presentation.Scenes3D.Volume.Rendering;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Mixins;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// Interaction logic for DensityInteractionControl.xaml
    /// </summary>
    public partial class DensityInteractionControl : UserControl, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region Fields
        private readonly IMediaFrameViewBase _mediaFrameViewBase;
        private readonly IDensityProvider _densityProvider;
        private Point _projectionPosition;
        #endregion
        #region Constructors
        public DensityInteractionControl(IMediaFrameViewBase mediaFrameViewBase)
        {
            _mediaFrameViewBase = mediaFrameViewBase;

            // The factory picks a provider by model type: raster image models and volume slice
            // projections are accepted, and any other model throws.
            _densityProvider = _mediaFrameViewBase.ViewModel.Model.Mixin().Get<IDensityProvider>(() =>
                        {
                            if (_mediaFrameViewBase.ViewModel.Model is IMediaFrameRasterImageModel rasterImageModel)
                                return new RasterImageDensityProvider(rasterImageModel);
                            if (_mediaFrameViewBase.ViewModel.Model is IMediaFrameVolSliceProjection volSliceProjection)
                                return new VolumeDensityProvider(volSliceProjection.Volume,
                                                                 point => volSliceProjection.ProjectionToPatient(new Point3D(point.X,
                                                                     point.Y, 0.5)));

                            throw new FenterixInvalidArgumentException(
                                "Invalid view, Only raster image and volume views are supported!");
                        });

            _densityProvider.InvokeWhenComputationFinishedOrReady(DensityProviderOnComputationFinished);

            // Bindings in the XAML resolve against this control's own properties.
            DataContext = this;
            InitializeComponent();
        }
        #endregion

        #region Notify properties
        #region Public events
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        #endregion

        #region Public properties
        public double Luminosity
        {
            get { return _luminosity; }
            private set
            {
                _luminosity = value;
                OnPropertyChanged(nameof(Luminosity));
            }
        }
        private double _luminosity;

        public double LuminosityInPercentage
        {
            get { return _luminosityInPercentage; }
            private set
            {
                _luminosityInPercentage = value;
                OnPropertyChanged(nameof(LuminosityInPercentage));
            }
        }
        private double _luminosityInPercentage;

        /// <summary>
        /// There is no backing field, so bindings learn of changes only through the notification
        /// raised in DensityProviderOnComputationFinished.
        /// </summary>
        public bool IsComputationFinished => _densityProvider.IsComputationFinished;
        #endregion

        #region Public methods
        /// <summary>
        /// Notifies the view that the values have to be re-calculated
        /// </summary>
        /// <param name="position">The position of the starttip</param>
        /// <param name="isVisible">returns true if the visute frame is on the start tip position</param>
        public void RefreshValues(Point position, out bool isVisible)
        {
            var model = _mediaFrameViewBase.ViewModel.Model;

            // The position is mapped from frame to content, then to projection space at depth 0.5,
            // and the Z coordinate is dropped.
            var transformedPoint = model.FrameToContent(position);
            var projectedPoint = model.ContentToProjection(new Point3D(transformedPoint.X, transformedPoint.Y, 0.5));
            _projectionPosition = new Point(projectedPoint.X, projectedPoint.Y);

            // The position is stored even when it is invalid, so a later completion callback
            // checks the latest pointer position.
            isVisible = _densityProvider.IsValidPosition(_projectionPosition);

            if (!isVisible)
                //The star tip is not on the frame
                return;
            DoRefreshValues();
        }
        #endregion

        #region Public methods
        public void Dispose()
        {
            // Removes the callback from the provider, which stays attached to the model, so it
            // stops calling into this control.
            _densityProvider.CleanupFinishedHandler(DensityProviderOnComputationFinished);
        }
        #endregion

        #region Non Public methods
        private void DoRefreshValues()
        {
            var pixelValue = _densityProvider.GetPixelValue(_projectionPosition);

            var luminosityComputation = pixelValue.ColorFormat.GetLuminosityComputation();

            // The luminosity is read from the pixel data at offset 0 and truncated to an integer.
            Luminosity = (int)luminosityComputation(pixelValue.PixelData, 0);

            const int minLuminosity = 0;
            var maxLumivalue = _densityProvider.MaxLuminosity - minLuminosity;

            // The range is MaxLuminosity minus zero. A zero range gives NaN instead of dividing.
            // For example, luminosity 128 with MaxLuminosity 256 gives 0.5, a fraction that is not
            // multiplied by 100.
            LuminosityInPercentage = maxLumivalue == 0
                                         ? double.NaN
                                         : ((Luminosity - minLuminosity) / maxLumivalue);
        }

        private void DensityProviderOnComputationFinished()
        {
            // If the stored position is invalid, the previous luminosity values stay as they are.
            if (_densityProvider.IsValidPosition(_projectionPosition))
                DoRefreshValues();

            OnPropertyChanged(nameof(IsComputationFinished));
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Nothing happens when no handler is attached.
            PropertyChanged?.Invoke(this, new(propertyName));
        }
        #endregion
        #endregion
    }
}
