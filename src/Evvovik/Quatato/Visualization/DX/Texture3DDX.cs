using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Represents a volumetric 3D texture
    /// </summary>
    public unsafe partial class Texture3DDX : IDisposable
    {
        private readonly TextureFormatType m_format;
        private int m_height;
        private int m_width;
        private int m_depth;
        private List<int> m_filledBricks;
        private List<Tuple<int, bool>> m_Bricks;
        private IDirect3DVolumeTexture9* m_pTexture;

        public Texture3DDX(TextureFormatType format)
        {
            m_format = format;
            // The dimensions stay 0 until data is set.
            m_height = 0;
            m_width = 0;
            m_depth = 0;
            // A null texture pointer means no native texture has been created yet.
            m_pTexture = null;
        }

        ~Texture3DDX()
        {
            // The finalizer runs with disposing false, so the native texture is still released
            // even when Dispose was never called.
            Dispose(false);
        }

        /// <summary>
        /// Gets the height of the texture
        /// </summary>
        public int Height
        {
            get
            {
                return m_height;
            }
        }

        /// <summary>
        /// Gets the width of the texture
        /// </summary>
        public int Width
        {
            get
            {
                return m_width;
            }
        }

        /// <summary>
        /// Gets the depth of the texture
        /// </summary>
        public int Depth
        {
            get
            {
                return m_depth;
            }
        }

        /// <summary>
        /// Gets the encapsulated format of the texture
        /// </summary>
        public TextureFormatType TextureFormat
        {
            get
            {
                return m_format;
            }
        }

        /// <summary>
        /// This stays null until brick data is assigned.
        /// </summary>
        public List<int> FilledBricks
        {
            get
            {
                return m_filledBricks;
            }
        }

        /// <summary>
        /// Each entry pairs an int with a flag; this stays null until brick data is assigned.
        /// </summary>
        public List<Tuple<int, bool>> Bricks
        {
            get
            {
                return m_Bricks;
            }
        }

        /// <summary>
        /// Sets the containing texture data of the 3D texture
        /// </summary>
        /// <param name="volume">a 3d image texture data</param>
        public virtual void SetData(SliceImage3DUCharCli volume)
        {
            if (volume == null)
                throw new ArgumentNullException("volume");
            // SliceImage3DUCharCli holds 8-bit gray data, so only a Gray8 texture can take it;
            // other formats are rejected before any native call.
            if (m_format != TextureFormatType.Gray8)
                throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.Gray8 format");
            SetData(volume.NativeObject);
        }

        /// <summary>
        /// Sets the containing texture data of the 3D texture
        /// </summary>
        /// <param name="volume">a 3d image texture data</param>
        public virtual void SetData(SliceImage3DUCharCli volume, SliceImage3DUIntCli gradientVolume)
        {
            // This overload skips the null and Gray8 checks made by the other overloads, so a null
            // volume or gradientVolume fails on the NativeObject access.
            SetData(volume.NativeObject, gradientVolume.NativeObject);
        }

        /// <summary>
        /// Sets the containing texture data of the 3D texture
        /// </summary>
        /// <param name="volume">a 3d image texture data</param>
        public virtual void SetData(SliceImage3DUCharCli volume, SliceImage3DUIntCli gradientVolume, int bricks)
        {
            if (volume == null)
                throw new ArgumentNullException("volume");
            if (m_format != TextureFormatType.Gray8)
                throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.Gray8 format");
            SetData(volume.NativeObject, gradientVolume.NativeObject, bricks);
        }

        public virtual void SetData(SliceImage3DUCharCli volume, SliceImage3DUIntCli gradientVolume, int bricks, int current)
        {
            if (volume == null)
                throw new ArgumentNullException("volume");
            if (m_format != TextureFormatType.Gray8)
                throw new ArgumentException("Texture format mismatch: SliceImage3DUCharCli should use TextureFormatType.Gray8 format");
            SetData(volume.NativeObject, gradientVolume.NativeObject, bricks, current);
        }

        /// <summary>
        /// Gets the texture containing data of the 3D texture
        /// </summary>
        public IDirect3DVolumeTexture9* Texture
        {
            get
            {
                return m_pTexture;
            }
        }

        private bool IsInBounds(int x, int y, int z, int width, int height, int depth)
        {
            // Bounds are half-open: for a width of 4, x may be 0 to 3.
            return x >= 0 && x < width && y >= 0 && y < height && z >= 0 && z < depth;
        }

        /// <summary>
        /// This attribute lets a corrupted-state exception raised while releasing the native
        /// texture reach this method instead of bypassing it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup
            Cleanup();
        }

        /// <summary>
        /// Releases the managed and unmanaged resources of this class
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native texture has already been released by this point, so the finalizer would
            // have nothing left to do.
            GC.SuppressFinalize(this);
        }
    }
}
