using System;
using System.Windows;
using System.Windows.Media;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using log4net;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.CppLib;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// TextureTile2DDX.
    /// </summary>

    public partial class TextureTile2DDX : IDisposable
    {
        #region public interface
        /// <summary>
        /// Returns the Direct3D texture representation.
        /// </summary>
        /// <value>The Direct3D texture.</value>
        public unsafe IDirect3DTexture9* Texture
        {
            get { return m_pTexture; }
        }

        /// <summary>
        /// The offset this tile has in the overall texture this tile is part of. The height and width of the Int32Rect define the height and width of the texture.
        /// </summary>
        public Int32Rect TextureRect
        {
        	get { return _textureRect; }
        }

        /// <summary>
        /// The offset this tile has in the original (however possibly larger than effectively needed) texture. The height and width define the height and width of the image.
        /// </summary>
        public Int32Rect UnpaddedTextureRect
        {
        	get { return _unpaddedTextureRect; }
        }
        #endregion

        #region ctor & dtor

        /// <summary>
        /// Ownership passes to the tile, so the caller must not release the texture afterwards.
        /// </summary>
        public unsafe TextureTile2DDX(IDirect3DTexture9* texture, Int32Rect textureRect, Int32Rect unpaddedTextureRect)
        {
            _textureRect = textureRect;
            _unpaddedTextureRect = unpaddedTextureRect;
            m_pTexture = texture;   // **** takes ownership of the pointer!!! ****
        }

        private void DisposeInstance()
        {
            Release();
        }

        #endregion

        #region [====== Semi-Managed Dispose Pattern ======] 

        /// <summary>
        /// Performs the necessary cleanup of the internal resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the texture; Dispose(false) leaves it alone.
            if (disposing)
            {
                Release();
            }
        }

        /// <summary>
        /// Performs the necessary cleanup of the internal resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) call by a user for explicit dispose --> all method here is called
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region unmanaged internal resources

        private unsafe IDirect3DTexture9* m_pTexture;

        #endregion

        #region new test
        private Int32Rect _textureRect;
        private Int32Rect _unpaddedTextureRect;
        #endregion
    }

    /// <summary>
    /// Texture2DDX maps a 2D texture to Direct3D.
    /// </summary>
    public partial class Texture2DDX : Texture2D
    {
        #region [====== Constructors & Destructors ======]

        /// <summary>
        /// If the body throws, the base part is disposed before the exception propagates, so it
        /// does not stay allocated.
        /// </summary>
        public Texture2DDX(TextureFormatType format)
            : base(format)
        {
            try
            {
                this._textureTiles = null;
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        void DisposeInstance()
        {
            Finalize0Instance();
        }

        void Finalize0Instance()
        {
            Release();
        }
        #endregion

        #region [====== Semi-Managed ======] 
        /// <summary>
        /// Sets the pixels.
        /// </summary>
        public virtual unsafe void SetData(Image2DUIntCli image)
        {
            // The native pointer goes straight to the native overload, so null must be rejected
            // here.
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            Image2DUInt* nativeImage = (Image2DUInt*)image.NativeObject;
            this.SetData(nativeImage);
        }

        /// <summary>
        /// Sets the 16 bit data from a short, according to a certain transfer function.
        /// </summary>
        /// <param name="image"> The image to translate into texture format.</param>
        /// <param name="lutProvider">
        /// The Transfer function which should be applied to the image while creating the texture.
        /// </param>
        public override void SetData(Image2DUShortCli image, ITransferFuncLutProvider<ushort> lutProvider)
        {
            // Each LUT element type fits one texture family: ushort with Gray16, byte with Gray8,
            // uint with Bgr32 or Bgra32. A true condition means a mismatch.
            bool formatCondition = (this.TextureFormat != TextureFormatType.Gray16);
            SetDataPreconditionCheck(formatCondition, "unsigned short", image, lutProvider);

            SetDataUIntTransform(image, lutProvider);
        }

        /// <summary>
        /// Sets the 8 bit data from a short, according to a certain transfer function.
        /// </summary>
        /// <param name="image"> The image to translate into texture format.</param>
        /// <param name="lutProvider">
        /// The Transfer function which should be applied to the image while creating the texture.
        /// </param>
        public override void SetData(Image2DUShortCli image, ITransferFuncLutProvider<byte> lutProvider)
        {
            bool formatCondition = (this.TextureFormat != TextureFormatType.Gray8);
            SetDataPreconditionCheck(formatCondition, "unsigned char", image, lutProvider);

            SetDataGeneric_UShort(image, lutProvider); 
        }

        /// <summary>
        /// Sets the 32 bit color data from a short, according to a certain transfer function.
        /// </summary>
        /// <param name="image"> The image to translate into texture format.</param>
        /// <param name="lutProvider">
        /// The Transfer function which should be applied to the image while creating the texture.
        /// </param>
        public override void SetData(Image2DUShortCli image, ITransferFuncLutProvider<uint> lutProvider)
        {
            bool formatCondition = ((this.TextureFormat != TextureFormatType.Bgr32) && (this.TextureFormat != TextureFormatType.Bgra32));
            SetDataPreconditionCheck(formatCondition, "unsigned int", image, lutProvider);

            SetDataRgba32(image, lutProvider);
        }

        #endregion

        /// <summary>
        /// Gets the textures this DX9 texture is made of.
        /// </summary>
        public TextureTile2DDX[] TextureTiles
        {
            get { return _textureTiles; }
        }



		/// <summary>
		/// Maps the four supported formats to their Direct3D 9 counterparts. Any other value throws
		/// InvalidOperationException. This switch and ConvertTextureFormatToPixelFormat must cover
		/// the same formats.
		/// </summary>
		public static _D3DFORMAT ConvertTextureFormat(TextureFormatType inputFormat)
        {
            switch (inputFormat)
            {
                case TextureFormatType.Gray8:
                    return _D3DFORMAT.D3DFMT_L8;
                case TextureFormatType.Gray16:
                    return _D3DFORMAT.D3DFMT_L16;
                case TextureFormatType.Bgr32:
                    return _D3DFORMAT.D3DFMT_X8R8G8B8;
                case TextureFormatType.Bgra32:
                    return _D3DFORMAT.D3DFMT_A8R8G8B8;
                default:
                    throw new InvalidOperationException("Invalid texture format: " + inputFormat);
            }
        }

        /// <summary>
        /// Returns the WPF pixel format with the same layout as the ConvertTextureFormat result,
        /// e.g. Bgr32 for D3DFMT_X8R8G8B8.
        /// </summary>
        public static PixelFormat ConvertTextureFormatToPixelFormat(TextureFormatType inputFormat)
        {
            PixelFormat pixelFormat;
            switch (inputFormat)
            {
                case TextureFormatType.Gray8:
                    pixelFormat = PixelFormats.Gray8;
                    break;
                case TextureFormatType.Gray16:
                    pixelFormat = PixelFormats.Gray16;
                    break;
                case TextureFormatType.Bgr32:
                    pixelFormat = PixelFormats.Bgr32;
                    break;
                case TextureFormatType.Bgra32:
                    pixelFormat = PixelFormats.Bgra32;
                    break;
                default:
                    throw new InvalidOperationException("Invalid texture format: " + inputFormat);
            }
            return pixelFormat;
        }

        /// <summary>
        /// A true formatConditon means the texture format does not fit the LUT type. The format is
        /// checked before the nulls, so a wrong format is reported even when image or lutProvider
        /// is null.
        /// </summary>
        private void SetDataPreconditionCheck(bool formatConditon, string expectedLutType, Image2DUShortCli image, object lutProvider)
        {
            if (formatConditon)
            {
                throw new InvalidOperationException("TransferFunction of type " + expectedLutType + " is not compatible with texture format " + this.TextureFormat);
            }
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            if (lutProvider == null)
            {
                throw new ArgumentNullException("lutProvider");
            }
        }

        #region [====== Semi-Managed Dispose Pattern ======] 

        /// <summary>
        /// Every tile is released and the array is dropped, so a second call finds null and does
        /// nothing.
        /// </summary>
        private void Release()
        {
            if (this._textureTiles != null)
            {
                for (int i = 0; i < this._textureTiles.Length; i++)
                {
                    this._textureTiles[i].Release();
                }
                this._textureTiles = null;
            }
        }

        /// <summary>
        /// Performs the necessary cleanup of the internal resources.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches call base.Dispose from finally, so base cleanup runs even when
            // releasing the tiles throws.
            if (disposing)
            {
                try
                {
                    DisposeInstance();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                try
                {
                    this.Finalize0Instance();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        #endregion

        /// <summary>
        /// Null before any tiles exist and again after Release; TextureTiles returns null in both
        /// cases.
        /// </summary>
        private TextureTile2DDX[] _textureTiles;

        private static ILog s_Logger = LogManager.GetLogger(typeof(Texture2DDX));
    }
}
