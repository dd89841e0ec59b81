using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// An annotation that follows the rotation and mirroring of the raster image shown by its frame.
    /// </summary>
    public abstract class RasterImageFollowingAnnotationModel : AnnotationModel
    {
        private IRasterImageModel _rasterImage;

        protected IRasterImageModel RasterImage => _rasterImage ?? AnnotatedObject?.MediaRoot as IRasterImageModel;

        public override void OnMediaRootChanged(IMediaBaseModel oldValue, IMediaBaseModel newValue)
        {
            base.OnMediaRootChanged(oldValue, newValue);
            if (_rasterImage != null)
            {
                _rasterImage.PropertyChanged -= OnRasterImagePropertyChanged;
            }

            _rasterImage = newValue as IRasterImageModel;
            if (_rasterImage != null)
            {
                _rasterImage.PropertyChanged += OnRasterImagePropertyChanged;
            }

            OnRasterImageChanged();
        }

        protected abstract void OnRasterImageChanged();

        private void OnRasterImagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IRasterImageModel.Rotation) || e.PropertyName == nameof(IRasterImageModel.Mirroring))
            {
                OnRasterImageChanged();
            }
        }
    }
}
