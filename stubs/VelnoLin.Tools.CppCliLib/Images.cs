// Stand-in for the image and volume containers of the native C++/CLI library VelnoLin.Tools.CppCliLib.
// What it does for real: the containers hold their sizes and their pixels or voxels (2D images in a
// zero-filled, tightly packed unmanaged buffer that the callers read and write through ImageDataPtr;
// volumes over slice buffers that the caller owns). What not: there is no native object behind them
// (NativeObject is null), so the Direct3D renderer that takes it draws nothing.
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>A size in pixels.</summary>
    public struct Dimension
    {
        public Dimension(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public override string ToString() => $"{X}x{Y}";
    }

    /// <summary>A size in voxels.</summary>
    public struct Dimension3D
    {
        public Dimension3D(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Z { get; set; }

        public static explicit operator Size3D(Dimension3D d) => new Size3D(d.X, d.Y, d.Z);

        public override string ToString() => $"{X}x{Y}x{Z}";
    }

    /// <summary>A 2D image of one pixel type in unmanaged memory, rows packed without padding.</summary>
    public abstract class Image2DCli : IDisposable
    {
        private IntPtr _data;

        protected Image2DCli(int width, int height, int bytesPerPixel)
        {
            if (width < 0 || height < 0)
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height));
            Width = width;
            Height = height;
            Stride = width * bytesPerPixel;
            var size = Stride * height;
            _data = Marshal.AllocHGlobal(Math.Max(size, 1));
            var zeros = new byte[size];
            Marshal.Copy(zeros, 0, _data, size);
        }

        ~Image2DCli()
        {
            Release();
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>Bytes from one row to the next.</summary>
        public int Stride { get; }

        /// <summary>The first pixel; IntPtr.Zero once disposed.</summary>
        public IntPtr ImageDataPtr => _data;

        /// <summary>No native image stands behind this stand-in.</summary>
        public unsafe void* NativeObject => null;

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        private void Release()
        {
            if (_data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_data);
                _data = IntPtr.Zero;
            }
        }
    }

    /// <summary>16-bit gray image.</summary>
    public class Image2DUShortCli : Image2DCli
    {
        public Image2DUShortCli(int width, int height) : base(width, height, sizeof(ushort))
        {
        }
    }

    /// <summary>32-bit image (one uint per pixel, e.g. ARGB).</summary>
    public class Image2DUIntCli : Image2DCli
    {
        public Image2DUIntCli(int width, int height) : base(width, height, sizeof(uint))
        {
        }
    }

    /// <summary>
    /// A volume as one pointer per slice; each slice holds Width*Height voxels without padding. The slice
    /// memory belongs to the caller (e.g. pinned chunk buffers) and is not freed here.
    /// </summary>
    public abstract class SliceImage3DCli : IDisposable
    {
        private IntPtr[] _slices;

        protected SliceImage3DCli(IntPtr[] slices, Dimension3D size, Size3D voxelSize)
        {
            if (slices == null)
                throw new ArgumentNullException(nameof(slices));
            if (slices.Length != size.Z)
                throw new ArgumentException("one slice pointer per slice is needed", nameof(slices));
            _slices = (IntPtr[])slices.Clone();
            Size = size;
            VoxelSize = voxelSize;
        }

        public Dimension3D Size { get; }

        public int Width => Size.X;

        public int Height => Size.Y;

        /// <summary>Edge lengths of one voxel (mm).</summary>
        public Size3D VoxelSize { get; }

        /// <summary>The first voxel of slice z; IntPtr.Zero once disposed.</summary>
        public IntPtr GetSlicePointer(int z) => _slices == null ? IntPtr.Zero : _slices[z];

        /// <summary>No native volume stands behind this stand-in.</summary>
        public unsafe void* NativeObject => null;

        public void Dispose()
        {
            _slices = null;
        }
    }

    /// <summary>16-bit gray volume.</summary>
    public class SliceImage3DUShortCli : SliceImage3DCli
    {
        public SliceImage3DUShortCli(IntPtr[] slices, Dimension3D size, Size3D voxelSize) : base(slices, size, voxelSize)
        {
        }
    }

    /// <summary>8-bit gray volume.</summary>
    public class SliceImage3DUCharCli : SliceImage3DCli
    {
        public SliceImage3DUCharCli(IntPtr[] slices, Dimension3D size, Size3D voxelSize) : base(slices, size, voxelSize)
        {
        }
    }

    /// <summary>32-bit volume (e.g. packed gradients).</summary>
    public class SliceImage3DUIntCli : SliceImage3DCli
    {
        public SliceImage3DUIntCli(IntPtr[] slices, Dimension3D size, Size3D voxelSize) : base(slices, size, voxelSize)
        {
        }
    }
}
