using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// Wraps the filtered image source of a raster image frame and gives its image mirrored, then
    /// rotated, as the media says. The result is computed again when the source image, the
    /// rotation or the mirroring of the media changes; RasterImageChanged is raised then. As a
    /// filter it is the wrapped source: its parameters and configuration are the source's.
    /// </summary>
    public sealed class RotatedRasterImageSource : IRotatedRasterImageSource
    {
        private readonly IFilteredRasterImageSource _source;
        private readonly object _lock = new object();
        private IFenterixRasterImage _rasterImage;
        private bool _disposed;

        public RotatedRasterImageSource(IFilteredRasterImageSource source)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _source.RasterImageChanged += OnSourceChanged;
            if (_source.ParentModel != null)
            {
                _source.ParentModel.PropertyChanged += OnParentModelPropertyChanged;
            }
        }

        public event Action RasterImageChanged;

        public IRasterImageModel ParentModel => _source.ParentModel;

        public IFenterixRasterImage RasterImage
        {
            get
            {
                lock (_lock)
                {
                    return _rasterImage ?? (_rasterImage = MirrorAndRotate(_source.RasterImage));
                }
            }
        }

        public IFilteredRasterImageSource GetOriginalImageSource() => _source;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _source.PropertyChanged += value;
            remove => _source.PropertyChanged -= value;
        }

        public MetaType FilterParameters => _source.FilterParameters;

        public bool CanConfigureExternally => _source.CanConfigureExternally;

        public string DataFilterParameters => _source.DataFilterParameters;

        public VelnoLin.Business.MediaManagement.Contracts.Filters.IDataFilterDescription DataFilter => _source.DataFilter;

        public void Apply() => _source.Apply();

        public void ConfigureExternally() => _source.ConfigureExternally();

        public void UpdateDataFilterParameters(string dataFilterParameters) => _source.UpdateDataFilterParameters(dataFilterParameters);

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _source.RasterImageChanged -= OnSourceChanged;
            if (_source.ParentModel != null)
            {
                _source.ParentModel.PropertyChanged -= OnParentModelPropertyChanged;
            }
        }

        /// <summary>
        /// Mirrors first, then rotates, like <see cref="RasterImageModelExtensions.MirrorAndRotate(IRasterImageModel)"/>;
        /// the mirroring names are crossed over there too (Vertical mirroring is a horizontal flip).
        /// </summary>
        private IFenterixRasterImage MirrorAndRotate(IFenterixRasterImage image)
        {
            var model = _source.ParentModel;
            if (image == null || model == null)
            {
                return image;
            }

            var mirroring = model.Mirroring;
            if (mirroring == AxisAligned2DMirroring.Vertical)
                image = image.FlipHorizontal();
            else if (mirroring == AxisAligned2DMirroring.Horizontal)
                image = image.FlipVertical();
            else if (mirroring == AxisAligned2DMirroring.All)
                image = image.FlipHorizontalAndVertical();

            if (Math.Abs(model.Rotation) > 0)
                image = image.Rotate(model.Rotation);

            return image;
        }

        private void OnSourceChanged()
        {
            Invalidate();
        }

        private void OnParentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IRasterImageModel.Rotation) || e.PropertyName == nameof(IRasterImageModel.Mirroring))
            {
                Invalidate();
            }
        }

        private void Invalidate()
        {
            lock (_lock)
            {
                _rasterImage = null;
            }

            RasterImageChanged?.Invoke();
        }
    }
}
