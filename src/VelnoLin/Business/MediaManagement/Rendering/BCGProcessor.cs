/*
 * Applies brightness, contrast and gamma to a raster image and returns a new image with the same
 * header. The constructor keeps the source pixel buffer and builds the transform. Process copies
 * the buffer, visits each pixel and sends each channel to ProcessByte or ProcessWord according to
 * the pixel format. Those helpers normalize the value to 0..1, transform it, scale it back, clamp
 * it and write it into the copy.
 */
using System;
using System.Windows.Media;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Color;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    public class BCGProcessor
    {
        private readonly IFenterixRasterImage _image;
        private readonly byte[] _sourcePixels;
        private readonly BrightnessContrastGamma _bcg;

        public BCGProcessor(IFenterixRasterImage image, double brightness, double contrast, double gamma)
        {
            _image = image;
            _sourcePixels = _image.PixelData;
            _bcg = new BrightnessContrastGamma(brightness, contrast, gamma);
        }

        public IFenterixRasterImage Process()
        {
            // Copying first means bytes that no branch touches, such as the alpha byte of Bgra32
            // and any stride padding, keep their source values.
            var resultPixels = new byte[_sourcePixels.Length];
            Array.Copy(_sourcePixels, resultPixels, _sourcePixels.Length);

            //Create pixels
            for (var x = 0; x < _image.Header.PixelWidth; x++)
            {
                for (var y = 0; y < _image.Header.PixelHeight; y++)
                {
                    // Byte offset of the pixel: rows are Stride bytes apart and pixels are
                    // BitsPerPixel/8 bytes apart, so for Bgr24 with stride 300, x=2 and y=1 give
                    // 300+6=306.
                    var index = (y * _image.Header.Stride) + (x * _image.Header.Format.BitsPerPixel / 8);

                    if (_image.Header.Format == PixelFormats.Gray8)
                    {
                        ProcessByte(index, resultPixels);
                    }
                    else if (_image.Header.Format == PixelFormats.Gray16)
                    {
                        ProcessWord(index, resultPixels);
                    }
                    else if (_image.Header.Format == PixelFormats.Bgr24)
                    {
                        for (var n = 0; n < 3; n++)
                        {
                            ProcessByte(index + n, resultPixels);
                        }
                    }
                    else if (_image.Header.Format == PixelFormats.Bgra32)
                    {
                        // Only the three colour bytes are adjusted; the fourth byte keeps its
                        // copied value.
                        for (var n = 0; n < 3; n++)
                        {
                            ProcessByte(index + n, resultPixels);
                        }
                    }
                    else
                    {
                        throw new FenterixInvalidOperationException("Pixelformat not supported: " + _image.Header.Format);
                    }
                }
            }

            return new FenterixRasterImage(_image.Header, resultPixels);
        }

        private void ProcessWord(int position, byte[] resultPixels)
        {
            var pixelValue = Convert.ToDouble(BitConverter.ToUInt16(_sourcePixels, position)) / ushort.MaxValue;
            // Clamping to 0..65535 keeps Convert.ToUInt16 from overflowing, and that call rounds
            // the scaled value to an integer.
            var pixelValueModified = Convert.ToUInt16((_bcg.ApplyToNormalizedValue(pixelValue) * ushort.MaxValue).Clamp(0.0, ushort.MaxValue));
            var brighnessBytes = BitConverter.GetBytes(pixelValueModified);
            Array.Copy(brighnessBytes, 0, resultPixels, position, brighnessBytes.Length);
        }

        private void ProcessByte(int index, byte[] resultPixels)
        {
            var pixelValue = Convert.ToDouble(_sourcePixels[index]) / byte.MaxValue;
            // The same steps for 8 bits: 128 normalizes to about 0.502, and a transformed 1.2
            // scales to 306, which is clamped to 255.
            var pixelValueModified = Convert.ToByte((_bcg.ApplyToNormalizedValue(pixelValue) * byte.MaxValue).Clamp(0.0, byte.MaxValue));
            var brighnessBytes = BitConverter.GetBytes(Convert.ToInt16(pixelValueModified));
            resultPixels[index] = brighnessBytes[0];
        }
    }
}
