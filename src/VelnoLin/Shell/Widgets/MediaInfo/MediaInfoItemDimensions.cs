/*
 * Shows a raster image's dimensions as a read-only key/name/value item and tells bindings to
 * refresh when the image changes. The constructor subscribes to the image source's
 * RasterImageChanged event, and Dispose removes that handler, so each item should be disposed to
 * detach from the source. Value is not cached: it reads the current image header on every get.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    public class MediaInfoItemDimensions : NotifyPropertyChangedBase, IDisposable
    {
        readonly IMediaFrameRasterImageModel _mediaFrameRasterImageModel;

        readonly string _key;

        string _name;

        public MediaInfoItemDimensions(string key, IMediaFrameRasterImageModel mediaFrameRasterImageModel)
        {
            _key = key;
            _mediaFrameRasterImageModel = mediaFrameRasterImageModel;

            // The handler is attached only when both the model and its ImageSource exist at
            // construction; with either missing, Value never raises change notifications.
            if (_mediaFrameRasterImageModel?.ImageSource != null)
            {
                _mediaFrameRasterImageModel.ImageSource.RasterImageChanged += ImageSourceOnRasterImageChanged;
            }
        }

        public string Key => _key;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public object Value
        {
            get
            {
                RasterImageHeader rasterImageHeaderType =
                    _mediaFrameRasterImageModel.ImageSource.RasterImage.Header;

                var bitsPerPixel = rasterImageHeaderType.Format.BitsPerPixel;

                // Height comes before width; for example, a header with PixelHeight 480,
                // PixelWidth 640 and 24 bits per pixel yields "480 x 640 x 24 bit".
                return $"{rasterImageHeaderType.PixelHeight} x {rasterImageHeaderType.PixelWidth} x {bitsPerPixel} bit";
            }
        }

        public void Dispose()
        {
            if (_mediaFrameRasterImageModel != null)
            {
                if (_mediaFrameRasterImageModel.ImageSource != null)
                {
                    _mediaFrameRasterImageModel.ImageSource.RasterImageChanged -= ImageSourceOnRasterImageChanged;
                }
            }
        }

        /// <summary>
        /// Raising PropertyChanged for Value makes bindings call the getter again, which reads the
        /// new header.
        /// </summary>
        void ImageSourceOnRasterImageChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }
    }
}
