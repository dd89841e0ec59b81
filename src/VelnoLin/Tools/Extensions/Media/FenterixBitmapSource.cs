/*
 * Wraps another WPF BitmapSource and adds an optional physical pixel size per axis, in millimetres
 * per pixel, that travels with the image. A wrapper is built either from an IFenterixRasterImage,
 * whose header supplies size, format, stride and pixel data for a new inner bitmap, or around an
 * existing BitmapSource. Format, size, DPI, palette and pixel data are read from the inner bitmap,
 * and its download and decode events are re-raised with the wrapper as sender. Rotate, the flips,
 * ConvertPixelFormat and LimitSize return a new wrapper around a transformed bitmap rather than
 * changing this one.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.Extensions.Media
{
    public sealed class FenterixBitmapSource : BitmapSource
    {
        /// <summary>
        /// Set once by a constructor and never replaced, so every override and transform reads from
        /// it.
        /// </summary>
        private readonly BitmapSource _internalBitmap;

        #region Constructors
        public FenterixBitmapSource(IFenterixRasterImage rasterImage)
        {
            var nPhysicalSizeXmmPerPixel = rasterImage.Header.PhysicalPixelSizeX;
            // A missing physical size falls back to 1 only for this DPI conversion.
            var nDpiX = UnitMath.ConvertMmPerPixelToDpi(nPhysicalSizeXmmPerPixel ?? 1);
            var nPhysicalSizeYmmPerPixel = rasterImage.Header.PhysicalPixelSizeY;
            var nDpiY = UnitMath.ConvertMmPerPixelToDpi(nPhysicalSizeYmmPerPixel ?? 1);
            // The raw header values are stored, so the properties stay null when the header has no
            // size.
            PhysicalPixelSizeX = rasterImage.Header.PhysicalPixelSizeX;
            PhysicalPixelSizeY = rasterImage.Header.PhysicalPixelSizeY;

            // BitmapSource.Create builds the inner bitmap from the header's dimensions and stride
            // and the raster's pixel data, with no palette; its DPI is the value derived above.
            _internalBitmap = Create(rasterImage.Header.PixelWidth, rasterImage.Header.PixelHeight, nDpiX, nDpiY, rasterImage.Header.Format, null, rasterImage.PixelData, rasterImage.Header.Stride);
            // Forwarding is wired unconditionally here, unlike the other constructor.
            AttachToInternalBitmapEvents();
        }

        /// <summary>
        /// Wraps an existing bitmap as it is; the physical sizes are only stored and do not change
        /// the DPI the wrapper reports, which still comes from source.
        /// </summary>
        public FenterixBitmapSource(BitmapSource source, double? physicalPixelSizeX = null, double? physicalPixelSizeY = null)
        {
            PhysicalPixelSizeX = physicalPixelSizeX;
            PhysicalPixelSizeY = physicalPixelSizeY;
            _internalBitmap = source;

            // A frozen source gets no handlers, so this wrapper's download and decode events never
            // fire for it.
            if (!_internalBitmap.IsFrozen)
                AttachToInternalBitmapEvents();
        }
        #endregion


        #region Properties
        /// <summary>
        /// Null when unknown; Rotate swaps it with PhysicalPixelSizeY on quarter turns.
        /// </summary>
        public double? PhysicalPixelSizeX { get; }

        public double? PhysicalPixelSizeY { get; }
        #endregion


        #region Methods
        /// <summary>
        /// Returns a rotated copy. The angle is rounded to a whole number first, so 89.6 becomes 90
        /// and is accepted, while 45 throws.
        /// </summary>
        public FenterixBitmapSource Rotate(double degree)
        {
            var actualDegree = (int)Math.Round(degree, 0);

            // Only support 90 degree steps
            if (Math.Abs(actualDegree % 90) > 0)
                throw new Exceptions.FenterixNotSupportedException("Only orthogonal rotations of 90 increments are supported.");


            // rotate internal bitmap
            var rotatedBitmap = _internalBitmap.Rotate(actualDegree);


            // The sign is dropped after reducing modulo 360, so -90 gives 90 and -270 gives 270,
            // both quarter turns that swap the axes; 450 also gives 90, while 0, 180 and 360 take
            // the default path.
            actualDegree = Math.Abs(actualDegree % 360);
            switch (actualDegree)
            {
                case 90:
                case 270:
                    {
                        // We need to switch the physical pixel size when the degree equals 90 or 270,
                        // since we have a orthogonal image now.
                        var tmpPhysicalPixelSizeX = PhysicalPixelSizeX;

                        // setting physical pixel sizes will automatically
                        // set the resolution of the output bitmap.
                        return
                            new FenterixBitmapSource(
                                rotatedBitmap, 
                                PhysicalPixelSizeY,
                                tmpPhysicalPixelSizeX);
                    }
            }

            // Half and full turns keep the axes, so the physical sizes pass through unchanged.
            return
                new FenterixBitmapSource(
                    rotatedBitmap,
                    PhysicalPixelSizeX,
                    PhysicalPixelSizeY);
        }

        /// <summary>
        /// Freezing the wrapper also freezes the inner bitmap; the base part is handled first, and
        /// a refusal there returns before the inner bitmap is touched.
        /// </summary>
        protected override Boolean FreezeCore(Boolean isChecking)
        {
            if (!base.FreezeCore(isChecking))
                return false;

            // With isChecking true, Freezable.Freeze only reports whether the inner bitmap could
            // be frozen; otherwise it freezes it.
            return Freeze(_internalBitmap, isChecking);
        }

        /// <summary>
        /// The inner bitmap is cloned before flipping, and the physical sizes stay as they are
        /// because a mirror keeps the axes.
        /// </summary>
        public FenterixBitmapSource FlipHorizontal()
        {
            return
                new FenterixBitmapSource(
                    _internalBitmap.Clone().FlipHorizontal(),
                    PhysicalPixelSizeX,
                    PhysicalPixelSizeY);
        }

        /// <summary>
        /// Same clone-then-transform pattern as FlipHorizontal, with the sizes kept.
        /// </summary>
        public FenterixBitmapSource FlipVertical()
        {
            return
                new FenterixBitmapSource(
                    _internalBitmap.Clone().FlipVertical(),
                    PhysicalPixelSizeX,
                    PhysicalPixelSizeY);
        }

        /// <summary>
        /// Same clone-then-transform pattern as FlipHorizontal, with the sizes kept.
        /// </summary>
        public FenterixBitmapSource FlipHorizontalAndVertical()
        {
            return
                new FenterixBitmapSource(
                    _internalBitmap.Clone().FlipHorizontalAndVertical(),
                    PhysicalPixelSizeX,
                    PhysicalPixelSizeY);
        }

        public FenterixBitmapSource ConvertPixelFormat(PixelFormat targetPixelFormat)
        {
            var fcb = new FormatConvertedBitmap();

            // Source and DestinationFormat must be set between BeginInit and EndInit, since a
            // FormatConvertedBitmap's properties are fixed once initialisation ends.
            fcb.BeginInit();
            fcb.Source = _internalBitmap;
            fcb.DestinationFormat = targetPixelFormat;
            fcb.EndInit();

            // The new converter is not frozen, so the returned wrapper forwards its events.
            return new FenterixBitmapSource(fcb, PhysicalPixelSizeX, PhysicalPixelSizeY);
        }

        /// <summary>
        /// Clones before calling the LimitSize extension and copies the physical sizes unchanged,
        /// whatever pixel size the result has.
        /// </summary>
        public FenterixBitmapSource LimitSize(Size sizeLimit)
        {
            return
                new FenterixBitmapSource(
                    _internalBitmap.Clone().LimitSize(sizeLimit),
                    PhysicalPixelSizeX,
                    PhysicalPixelSizeY);
        }
        #endregion


        #region Overrides
        /// <summary>
        /// Every descriptive override reads straight through to the inner bitmap, so DpiX and DpiY
        /// come from it and not from the physical pixel sizes.
        /// </summary>
        public override PixelFormat Format
        {
            get
            {
                return _internalBitmap.Format;
            }
        }

        public override int PixelWidth
        {
            get
            {
                return _internalBitmap.PixelWidth;
            }
        }

        public override int PixelHeight
        {
            get
            {
                return _internalBitmap.PixelHeight;
            }
        }

        public override double DpiX
        {
            get
            {
                return _internalBitmap.DpiX;
            }
        }

        public override double DpiY
        {
            get
            {
                return _internalBitmap.DpiY;
            }
        }

        public override BitmapPalette Palette
        {
            get
            {
                return _internalBitmap.Palette;
            }
        }

        public override bool IsDownloading
        {
            get
            {
                return _internalBitmap.IsDownloading;
            }
        }

        /// <summary>
        /// Private backing events hold this wrapper's subscribers; the public overrides only add to
        /// and remove from them, and the On handlers raise them when the inner bitmap fires.
        /// </summary>
        private event EventHandler _downloadCompleted;

        public override event EventHandler DownloadCompleted
        {
            add
            {
                _downloadCompleted += value;
            }
            remove
            {
                _downloadCompleted -= value;
            }
        }

        private event EventHandler<ExceptionEventArgs> _downloadFailed;

        public override event EventHandler<ExceptionEventArgs> DownloadFailed
        {
            add
            {
                _downloadFailed += value;
            }
            remove
            {
                _downloadFailed -= value;
            }
        }

        private event EventHandler<ExceptionEventArgs> _decodeFailed;

        public override event EventHandler<ExceptionEventArgs> DecodeFailed
        {
            add
            {
                _decodeFailed += value;
            }
            remove
            {
                _decodeFailed -= value;
            }
        }

        private event EventHandler<DownloadProgressEventArgs> _downloadProgress;

        public override event EventHandler<DownloadProgressEventArgs> DownloadProgress
        {
            add
            {
                _downloadProgress += value;
            }
            remove
            {
                _downloadProgress -= value;
            }
        }

        /// <summary>
        /// Pixel copies go directly to the inner bitmap with the caller's rectangle, stride and
        /// offset.
        /// </summary>
        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            _internalBitmap.CopyPixels(sourceRect, pixels, stride, offset);
        }

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            _internalBitmap.CopyPixels(pixels, stride, offset);
        }

        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _internalBitmap.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        /// <summary>
        /// Freezable cloning uses this to make the new instance; it wraps a clone of the inner
        /// bitmap with the same physical sizes.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new FenterixBitmapSource(_internalBitmap.Clone(), PhysicalPixelSizeX, PhysicalPixelSizeY);
        }
        #endregion



        /// <summary>
        /// Called from a constructor only, so each wrapper subscribes to its inner bitmap at most
        /// once.
        /// </summary>
        private void AttachToInternalBitmapEvents()
        {
            _internalBitmap.DownloadCompleted += OnDownloadCompleted;
            _internalBitmap.DownloadFailed += OnDownloadFailed;
            _internalBitmap.DownloadProgress += OnDownloadProgress;
            _internalBitmap.DecodeFailed += OnDecodeFailed;
        }

        private void OnDecodeFailed(Object sender, ExceptionEventArgs eventArgs)
        {
            // The handler is copied to a local before the null check so an unsubscribe in between
            // cannot null it; the event is re-raised with this wrapper, not the inner bitmap, as
            // sender.
            var eventHandler = _decodeFailed;

            if (eventHandler == null)
                return;

            eventHandler(this, eventArgs);
        }

        private void OnDownloadFailed(Object sender, ExceptionEventArgs eventArgs)
        {
            // Same copy, check and raise pattern as OnDecodeFailed.
            var eventHandler = _downloadFailed;

            if (eventHandler == null)
                return;

            eventHandler(this, eventArgs);
        }

        private void OnDownloadProgress(Object sender, DownloadProgressEventArgs eventArgs)
        {
            // Same copy, check and raise pattern as OnDecodeFailed.
            var eventHandler = _downloadProgress;

            if (eventHandler == null)
                return;

            eventHandler(this, eventArgs);
        }

        private void OnDownloadCompleted(Object sender, EventArgs eventArgs)
        {
            // Same copy, check and raise pattern as OnDecodeFailed.
            var eventHandler = _downloadCompleted;

            if (eventHandler == null)
                return;

            eventHandler(this, eventArgs);
        }
    }
}
