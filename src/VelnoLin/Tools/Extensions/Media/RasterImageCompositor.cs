/*
 * Overlays a rectangular block of pixels onto a working copy of a raster image and returns the
 * result as a new image. The constructor reads the image's size and pixel format and copies its
 * bytes. Each Blend call writes into that copy, so several calls stack in call order.
 * CreateSnapshot then pairs the original header with the current bytes.
 */
using VelnoLin.Infrastructure;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;
using System.Windows.Media;
namespace VelnoLin.Tools.Extensions.Media
{
    public sealed class RasterImageCompositor
    {
        private readonly IFenterixRasterImage _fenterixRasterImage;
        private readonly int _width;
        private readonly int _height;
        private readonly PixelFormat _pixelFormat;
        /// <summary>
        /// Rows are packed at width times bytes per pixel with no row padding, which is what the
        /// offset math in Blend assumes.
        /// </summary>
        private readonly byte[] _sourcePixels;

        public RasterImageCompositor(IFenterixRasterImage fenterixRasterImage)
        {
            _fenterixRasterImage = fenterixRasterImage;
            _width = fenterixRasterImage.Header.PixelWidth;
            _height = fenterixRasterImage.Header.PixelHeight;
            _pixelFormat = fenterixRasterImage.Header.Format;
            // Blending works on a copy, so the given image stays as it is and CreateSnapshot returns a new one.
            _sourcePixels = (byte[])fenterixRasterImage.PixelData.Clone();
        }

        /// <summary>
        /// Writes BlendPixels at (OffsetX, OffsetY), stopping at the right and bottom image edges,
        /// and reads blend rows as BlendWidth pixels wide. Gray8, Gray16 and Bgr24 pixels are
        /// copied unless ApplyTransparency is set and every byte equals TransparentGray. Bgra32
        /// pixels are mixed by the blend pixel's alpha instead. Any other format throws, but only
        /// once a pixel inside the region is reached.
        /// </summary>
        public void Blend(RasterImageCompositorData compositorData)
        {
            // Example: Bgr24 with a width of 10 gives a stride of 30, so pixel (2, 1) starts at
            // byte 1 * 30 + 2 * 3 = 36.
            var strideSource = _width * (_pixelFormat.BitsPerPixel / 8);
            var strideBlend = compositorData.BlendWidth * (_pixelFormat.BitsPerPixel / 8);
            var sourceX = compositorData.OffsetX;
            int sourceY;

            int sourceOffset;
            int blendOffset;
            double alpha;
            byte grayLevel;
            byte r, g, b;

            while (sourceX < _width && sourceX < compositorData.OffsetX + compositorData.BlendWidth)
            {
                sourceY = compositorData.OffsetY;

                while (sourceY < _height && sourceY < compositorData.OffsetY + compositorData.BlendHeight)
                {
                    // The blend buffer is indexed relative to the block's top-left corner, and the
                    // image by absolute coordinates.
                    blendOffset = (sourceY - compositorData.OffsetY) * strideBlend + (sourceX - compositorData.OffsetX) * _pixelFormat.BitsPerPixel / 8;
                    sourceOffset = sourceY * strideSource + sourceX * _pixelFormat.BitsPerPixel / 8;

                    if (_pixelFormat == PixelFormats.Gray8)
                    {
                        grayLevel = compositorData.BlendPixels[blendOffset];
                        if (!compositorData.ApplyTransparency || grayLevel != compositorData.TransparentGray)
                        {
                            _sourcePixels[sourceOffset] = grayLevel;
                        }
                    }
                    else if (_pixelFormat == PixelFormats.Gray16)
                    {
                        r = compositorData.BlendPixels[blendOffset];
                        g = compositorData.BlendPixels[blendOffset + 1];
                        // A Gray16 pixel is skipped only when both of its bytes match
                        // TransparentGray.
                        if (!compositorData.ApplyTransparency || r != compositorData.TransparentGray || g != compositorData.TransparentGray)
                        {
                            _sourcePixels[sourceOffset] = r;
                            _sourcePixels[sourceOffset + 1] = g;
                        }
                    }
                    else if (_pixelFormat == PixelFormats.Bgr24)
                    {
                        r = compositorData.BlendPixels[blendOffset];
                        g = compositorData.BlendPixels[blendOffset + 1];
                        b = compositorData.BlendPixels[blendOffset + 2];

                        if (!compositorData.ApplyTransparency || r != compositorData.TransparentGray || g != compositorData.TransparentGray || b != compositorData.TransparentGray)
                        {
                            _sourcePixels[sourceOffset] = r;
                            _sourcePixels[sourceOffset + 1] = g;
                            _sourcePixels[sourceOffset + 2] = b;
                        }
                    }
                    else if (_pixelFormat == PixelFormats.Bgra32)
                    {
                        // Example: an alpha byte of 128 gives about 0.502, so blend 200 over image
                        // 100 yields 0.502 * 200 + 0.498 * 100 ≈ 150.2, stored as 150. The image's
                        // own alpha byte at offset + 3 is not written.
                        alpha = compositorData.BlendPixels[blendOffset + 3] / 255.0;
                        _sourcePixels[sourceOffset] = (byte)Math.Min(alpha * compositorData.BlendPixels[blendOffset] + (1.0 - alpha) * _sourcePixels[sourceOffset], 255.0);
                        _sourcePixels[sourceOffset + 1] = (byte)Math.Min(alpha * compositorData.BlendPixels[blendOffset + 1] + (1.0 - alpha) * _sourcePixels[sourceOffset + 1], 255.0);
                        _sourcePixels[sourceOffset + 2] = (byte)Math.Min(alpha * compositorData.BlendPixels[blendOffset + 2] + (1.0 - alpha) * _sourcePixels[sourceOffset + 2], 255.0);
                    }
                    else
                    {
                        throw new FenterixInvalidOperationException($"Pixelformat not supported: {_pixelFormat.ToString()}");
                    }

                    sourceY++;
                }

                sourceX++;
            }
        }

        /// <summary>
        /// The header comes unchanged from the constructor's image, so its width, height and format
        /// match the blended bytes.
        /// </summary>
        public IFenterixRasterImage CreateSnapshot() => new FenterixRasterImage(_fenterixRasterImage.Header, _sourcePixels);
    }
}
