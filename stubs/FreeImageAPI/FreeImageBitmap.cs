// Stand-in for FreeImage.NET's FreeImageBitmap over native FreeImage. Real: the pixels live in managed memory in
// FreeImage's layout (rows bottom-up, each padded to 4 bytes, colour bytes in B,G,R(,A) order, 8 bit with a
// palette, 16 bit grey as FIT_UINT16/FIT_INT16); loading and saving of TIFF (LibTiff.Net, uncompressed when
// saved) and of BMP, PNG, JPEG, GIF (System.Drawing), resolution, colour depth and type conversion, Lanczos3
// rescaling, flips, canvas enlargement and the TIFF tags as metadata. Not done: JPEG 2000, the other
// FreeImage formats, 90 degree rotations, floating-point and complex image types.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using FreeImageAPI.Metadata;

namespace FreeImageAPI
{
    public class FreeImageBitmap : IDisposable
    {
        private byte[] _bits;
        private GCHandle _pin;
        private int _width, _height, _bpp;
        private FREE_IMAGE_TYPE _type;
        private uint[] _palette;
        private float _xDpi = 72, _yDpi = 72;

        /// <summary>Loads an image file (TIFF, BMP, PNG, JPEG or GIF) from the stream.</summary>
        public FreeImageBitmap(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var data = buffer.ToArray();
            var format = FreeImage.GetFileType(data, data.Length);
            switch (format)
            {
                case FREE_IMAGE_FORMAT.FIF_TIFF:
                    TiffCodec.Load(this, data);
                    break;
                case FREE_IMAGE_FORMAT.FIF_BMP:
                case FREE_IMAGE_FORMAT.FIF_PNG:
                case FREE_IMAGE_FORMAT.FIF_JPEG:
                case FREE_IMAGE_FORMAT.FIF_GIF:
                    GdiCodec.Load(this, data);
                    break;
                default:
                    throw new BadImageFormatException("Unable to load the image: format " + format + " is not supported");
            }
        }

        /// <summary>An image from raw pixels given top row first, each row <paramref name="stride"/> bytes long.</summary>
        public FreeImageBitmap(int width, int height, int stride, int bpp, FREE_IMAGE_TYPE type, byte[] bits)
        {
            Allocate(width, height, bpp, type, bpp == 8 ? GreyPalette() : null);
            var rowBytes = width * bpp / 8;
            for (var y = 0; y < height; y++)
                Buffer.BlockCopy(bits, y * stride, _bits, RowOffset(y), rowBytes);
        }

        public FreeImageBitmap(int width, int height, int stride, System.Drawing.Imaging.PixelFormat format, byte[] bits)
            : this(width, height, stride, Image.GetPixelFormatSize(format),
                  format == System.Drawing.Imaging.PixelFormat.Format16bppGrayScale ? FREE_IMAGE_TYPE.FIT_UINT16 : FREE_IMAGE_TYPE.FIT_BITMAP, bits)
        {
        }

        internal FreeImageBitmap(int width, int height, int bpp, FREE_IMAGE_TYPE type, uint[] palette)
        {
            Allocate(width, height, bpp, type, palette);
        }

        public int Width => _width;
        public int Height => _height;
        public int ColorDepth => _bpp;
        public FREE_IMAGE_TYPE ImageType => _type;

        /// <summary>Bytes of one row, padded to a multiple of 4.</summary>
        public int Pitch => (_width * _bpp + 31) / 32 * 4;

        public float HorizontalResolution => _xDpi;
        public float VerticalResolution => _yDpi;

        public ImageMetadata Metadata { get; } = new ImageMetadata();

        /// <summary>The pixels, bottom row first; valid until the bitmap changes or is disposed.</summary>
        public IntPtr Bits
        {
            get
            {
                if (!_pin.IsAllocated || _pin.Target != _bits)
                {
                    Unpin();
                    _pin = GCHandle.Alloc(_bits, GCHandleType.Pinned);
                }
                return _pin.AddrOfPinnedObject();
            }
        }

        public FREE_IMAGE_COLOR_TYPE ColorType
        {
            get
            {
                if (_type != FREE_IMAGE_TYPE.FIT_BITMAP) return FREE_IMAGE_COLOR_TYPE.FIC_MINISBLACK;
                if (_bpp == 24) return FREE_IMAGE_COLOR_TYPE.FIC_RGB;
                if (_bpp == 32) return FREE_IMAGE_COLOR_TYPE.FIC_RGBALPHA;
                bool black = true, white = true;
                for (var i = 0; i < 256; i++)
                {
                    black &= _palette[i] == Grey((byte)i);
                    white &= _palette[i] == Grey((byte)(255 - i));
                }
                return black ? FREE_IMAGE_COLOR_TYPE.FIC_MINISBLACK : white ? FREE_IMAGE_COLOR_TYPE.FIC_MINISWHITE : FREE_IMAGE_COLOR_TYPE.FIC_PALETTE;
            }
        }

        internal uint[] Palette => _palette;
        internal byte[] Data => _bits;
        internal int BytesPerPixel => _bpp / 8;

        /// <summary>Where image row <paramref name="y"/> (0 = top) starts in the bottom-up buffer.</summary>
        internal int RowOffset(int y) => (_height - 1 - y) * Pitch;

        public void SetResolution(float xDpi, float yDpi)
        {
            _xDpi = xDpi;
            _yDpi = yDpi;
        }

        public void Save(Stream stream, FREE_IMAGE_FORMAT format) => Save(stream, format, FREE_IMAGE_SAVE_FLAGS.DEFAULT);

        public void Save(Stream stream, FREE_IMAGE_FORMAT format, FREE_IMAGE_SAVE_FLAGS flags)
        {
            switch (format)
            {
                case FREE_IMAGE_FORMAT.FIF_TIFF:
                    TiffCodec.Save(this, stream);
                    break;
                case FREE_IMAGE_FORMAT.FIF_BMP:
                case FREE_IMAGE_FORMAT.FIF_PNG:
                case FREE_IMAGE_FORMAT.FIF_JPEG:
                case FREE_IMAGE_FORMAT.FIF_GIF:
                    GdiCodec.Save(this, stream, format);
                    break;
                default:
                    throw new NotSupportedException("Saving as " + format + " is not supported");
            }
        }

        /// <summary>
        /// FICD_24_BPP gives 24-bit colour; FICD_FORCE_GREYSCALE gives 8-bit grey (16-bit grey stays as it is
        /// unless a depth is named too); FICD_08_BPP alone gives an 8-bit palette (the exact colours where there
        /// are at most 256, else 3-3-2 levels of red, green, blue).
        /// </summary>
        public bool ConvertColorDepth(FREE_IMAGE_COLOR_DEPTH depth)
        {
            var bits = (int)depth & 0xFF;
            var grey = (depth & FREE_IMAGE_COLOR_DEPTH.FICD_FORCE_GREYSCALE) != 0;
            if (_type != FREE_IMAGE_TYPE.FIT_BITMAP)
            {
                if (bits == 0) return grey;
                if (bits != 8 && bits != 24) return false;
            }
            if (bits == 24)
            {
                if (grey) ToGrey8();
                if (_bpp != 24) Convert(24, null, (b, i, c) => { b[i] = (byte)c; b[i + 1] = (byte)(c >> 8); b[i + 2] = (byte)(c >> 16); });
                return true;
            }
            if (grey)
            {
                if (bits == 0 || bits == 8) ToGrey8();
                return bits == 0 || bits == 8;
            }
            if (bits == 8)
            {
                if (_bpp != 8) ToPalette8();
                return true;
            }
            return false;
        }

        /// <summary>16-bit grey to an 8-bit grey FIT_BITMAP: with scaling the range min..max maps onto 0..255, else values above 255 clip.</summary>
        public bool ConvertType(FREE_IMAGE_TYPE type, bool scaleLinear)
        {
            if (type == _type) return true;
            if (type != FREE_IMAGE_TYPE.FIT_BITMAP || _bpp != 16) return false;
            int min = int.MaxValue, max = int.MinValue;
            ForEachPixel((i, _) => { var v = Sample16(i); min = Math.Min(min, v); max = Math.Max(max, v); });
            var range = Math.Max(1, max - min);
            var old = this.Clone();
            Allocate(_width, _height, 8, FREE_IMAGE_TYPE.FIT_BITMAP, GreyPalette());
            old.ForEachPixel((i, y) =>
            {
                var v = old.Sample16(i);
                var x = (i - old.RowOffset(y)) / 2;
                _bits[RowOffset(y) + x] = scaleLinear ? (byte)((v - min) * 255.0 / range + 0.5) : (byte)Math.Max(0, Math.Min(255, v));
            });
            return true;
        }

        public bool Rescale(int width, int height, FREE_IMAGE_FILTER filter)
        {
            if (width <= 0 || height <= 0) return false;
            if (_bpp == 8 && ColorType == FREE_IMAGE_COLOR_TYPE.FIC_PALETTE) ConvertColorDepth(FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP);
            var channels = _bpp == 16 ? 1 : _bpp / 8;
            var sample = _bpp == 16 ? 2 : 1;
            var max = _bpp == 16 ? 65535.0 : 255.0;
            var source = new double[_height, _width * channels];
            for (var y = 0; y < _height; y++)
                for (var x = 0; x < _width * channels; x++)
                    source[y, x] = sample == 2 ? Sample16(RowOffset(y) + 2 * x) : _bits[RowOffset(y) + x];
            var across = Resample(source, _width, channels, width, true);
            var result = Resample(across, _height, 1, height, false);
            var old = this.Clone();
            Allocate(width, height, old._bpp, old._type, old._palette);
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width * channels; x++)
                {
                    var v = Math.Max(0, Math.Min(max, Math.Round(result[y, x])));
                    var at = RowOffset(y) + x * sample;
                    _bits[at] = (byte)v;
                    if (sample == 2) _bits[at + 1] = (byte)((int)v >> 8);
                }
            return true;
        }

        public void RotateFlip(RotateFlipType type)
        {
            bool flipX, flipY;
            switch (type)
            {
                case RotateFlipType.RotateNoneFlipNone: return;
                case RotateFlipType.RotateNoneFlipX: flipX = true; flipY = false; break;
                case RotateFlipType.RotateNoneFlipY: flipX = false; flipY = true; break;
                case RotateFlipType.RotateNoneFlipXY: flipX = true; flipY = true; break;
                default: throw new NotSupportedException("Rotation by 90 degrees is not supported: " + type);
            }
            var old = (byte[])_bits.Clone();
            var bpp = BytesPerPixel;
            for (var y = 0; y < _height; y++)
            {
                var from = flipY ? _height - 1 - y : y;
                for (var x = 0; x < _width; x++)
                    Buffer.BlockCopy(old, RowOffset(from) + (flipX ? _width - 1 - x : x) * bpp, _bits, RowOffset(y) + x * bpp, bpp);
            }
        }

        /// <summary>Adds the given numbers of columns and rows at the sides, filled with <paramref name="color"/>.</summary>
        public bool EnlargeCanvas<T>(int left, int top, int right, int bottom, T? color) where T : struct
        {
            if (left < 0 || top < 0 || right < 0 || bottom < 0 || Marshal.SizeOf<T>() != BytesPerPixel) return false;
            var old = this.Clone();
            Allocate(_width + left + right, _height + top + bottom, _bpp, _type, _palette);
            var fill = new byte[BytesPerPixel];
            if (color.HasValue)
            {
                var handle = GCHandle.Alloc(color.Value, GCHandleType.Pinned);
                Marshal.Copy(handle.AddrOfPinnedObject(), fill, 0, fill.Length);
                handle.Free();
            }
            for (var y = 0; y < _height; y++)
                for (var x = 0; x < _width; x++)
                    Buffer.BlockCopy(fill, 0, _bits, RowOffset(y) + x * fill.Length, fill.Length);
            for (var y = 0; y < old._height; y++)
                Buffer.BlockCopy(old._bits, old.RowOffset(y), _bits, RowOffset(y + top) + left * fill.Length, old._width * fill.Length);
            return true;
        }

        public void Dispose()
        {
            Unpin();
            _bits = new byte[0];
        }

        internal void Allocate(int width, int height, int bpp, FREE_IMAGE_TYPE type, uint[] palette)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Invalid image size " + width + " x " + height);
            _width = width;
            _height = height;
            _bpp = bpp;
            _type = type;
            _palette = bpp == 8 ? palette ?? GreyPalette() : null;
            _bits = new byte[(long)Pitch * height];
        }

        internal static uint Grey(byte v) => 0xFF000000u | (uint)(v << 16 | v << 8 | v);

        internal static uint[] GreyPalette()
        {
            var palette = new uint[256];
            for (var i = 0; i < 256; i++) palette[i] = Grey((byte)i);
            return palette;
        }

        /// <summary>The pixel at buffer index <paramref name="i"/> as 0xAARRGGBB; 16-bit grey gives its high byte.</summary>
        internal uint Colour(int i)
        {
            switch (_bpp)
            {
                case 8: return _palette[_bits[i]];
                case 16: return Grey((byte)(Sample16(i) >> 8));
                case 24: return 0xFF000000u | (uint)(_bits[i + 2] << 16 | _bits[i + 1] << 8 | _bits[i]);
                default: return (uint)(_bits[i + 3] << 24 | _bits[i + 2] << 16 | _bits[i + 1] << 8 | _bits[i]);
            }
        }

        private int Sample16(int i) =>
            _type == FREE_IMAGE_TYPE.FIT_INT16 ? BitConverter.ToInt16(_bits, i) : BitConverter.ToUInt16(_bits, i);

        private static byte Luminance(uint c) =>
            (byte)(0.2126 * ((c >> 16) & 0xFF) + 0.7152 * ((c >> 8) & 0xFF) + 0.0722 * (c & 0xFF) + 0.5);

        /// <summary>Calls <paramref name="action"/> with each pixel's buffer index and its image row.</summary>
        private void ForEachPixel(Action<int, int> action)
        {
            for (var y = 0; y < _height; y++)
                for (var x = 0; x < _width; x++)
                    action(RowOffset(y) + x * BytesPerPixel, y);
        }

        private FreeImageBitmap Clone()
        {
            var copy = (FreeImageBitmap)MemberwiseClone();
            copy._pin = default(GCHandle);
            return copy;
        }

        /// <summary>Rewrites every pixel into a buffer of <paramref name="bpp"/> bits through <paramref name="write"/>(buffer, index, colour).</summary>
        private void Convert(int bpp, uint[] palette, Action<byte[], int, uint> write)
        {
            var old = this.Clone();
            Allocate(_width, _height, bpp, FREE_IMAGE_TYPE.FIT_BITMAP, palette);
            var size = bpp / 8;
            old.ForEachPixel((i, y) => write(_bits, RowOffset(y) + (i - old.RowOffset(y)) / old.BytesPerPixel * size, old.Colour(i)));
        }

        private void ToGrey8()
        {
            if (_bpp == 8 && ColorType == FREE_IMAGE_COLOR_TYPE.FIC_MINISBLACK) return;
            Convert(8, GreyPalette(), (b, i, c) => b[i] = Luminance(c));
        }

        private void ToPalette8()
        {
            var colours = new System.Collections.Generic.Dictionary<uint, byte>();
            ForEachPixel((i, _) =>
            {
                var c = Colour(i) | 0xFF000000u;
                if (colours.Count <= 256 && !colours.ContainsKey(c)) colours[c] = (byte)Math.Min(255, colours.Count);
            });
            var palette = new uint[256];
            if (colours.Count <= 256)
            {
                foreach (var entry in colours) palette[entry.Value] = entry.Key;
                Convert(8, palette, (b, i, c) => b[i] = colours[c | 0xFF000000u]);
                return;
            }
            for (var i = 0; i < 256; i++)
                palette[i] = 0xFF000000u | (uint)((i >> 5) * 255 / 7) << 16 | (uint)((i >> 2 & 7) * 255 / 7) << 8 | (uint)((i & 3) * 255 / 3);
            Convert(8, palette, (b, i, c) => b[i] = (byte)(((c >> 16) & 0xFF) >> 5 << 5 | ((c >> 8) & 0xFF) >> 5 << 2 | (c & 0xFF) >> 6));
        }

        private void Unpin()
        {
            if (_pin.IsAllocated) _pin.Free();
        }

        /// <summary>Lanczos3 resampling of one axis: along rows (across) or along columns.</summary>
        private static double[,] Resample(double[,] source, int length, int channels, int newLength, bool across)
        {
            var lines = across ? source.GetLength(0) : source.GetLength(1);
            var result = across ? new double[lines, newLength * channels] : new double[newLength, lines];
            var scale = (double)length / newLength;
            var widen = Math.Max(1.0, scale);
            var support = 3 * widen;
            for (var n = 0; n < newLength; n++)
            {
                var centre = (n + 0.5) * scale - 0.5;
                var first = (int)Math.Floor(centre - support);
                var last = (int)Math.Ceiling(centre + support);
                var weights = new double[last - first + 1];
                var total = 0.0;
                for (var k = first; k <= last; k++) total += weights[k - first] = Lanczos3((k - centre) / widen);
                for (var line = 0; line < lines; line++)
                    for (var c = 0; c < channels; c++)
                    {
                        var sum = 0.0;
                        for (var k = first; k <= last; k++)
                        {
                            var at = Math.Max(0, Math.Min(length - 1, k));
                            sum += weights[k - first] * (across ? source[line, at * channels + c] : source[at, line]);
                        }
                        if (across) result[line, n * channels + c] = sum / total;
                        else result[n, line] = sum / total;
                    }
            }
            return result;
        }

        private static double Lanczos3(double x)
        {
            if (Math.Abs(x) < 1e-9) return 1;
            if (Math.Abs(x) >= 3) return 0;
            var px = Math.PI * x;
            return 3 * Math.Sin(px) * Math.Sin(px / 3) / (px * px);
        }
    }
}
