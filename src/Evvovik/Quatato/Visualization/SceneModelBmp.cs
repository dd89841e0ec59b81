/*
 * A 2D scene model that shows a raster image as a texture, accepting only the Bgra32, Bgr32, Gray8
 * and Gray16 pixel formats. The constructor stores the header and the caller's fill action, sets
 * neutral brightness, contrast and gamma with linear min and mag filtering, and installs its own
 * FillTexture as TextureFillAction. Activation adds a RendererBmp that is given this model.
 * FillTexture runs the caller's action and then, for gray textures only, applies the optional
 * filter function and the optional lookup table to the filled buffer in place. The render
 * rectangle is centred on the origin and sized from the header's extent.
 */
using System;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public partial class SceneModelBmp : SceneModel2D<Scene2D>, ISceneModelOrientedImageFromBitmap
    {
        private OrientedRectangle m_RenderRectangle;
        private ITransferFuncLutProvider<uint> m_TransferFunction;
        private double m_BrightnessShift;
        private double m_ContrastFactor;
        private double m_Gamma;
        private Action<QuatatoFilterData> m_FilterFunction;
        /// <summary>
        /// Backing fields of MinFilter, MagFilter and MipFilter, in that order.
        /// </summary>
        private TextureFilterType m_ObsoleteParameter5TextureFilterType;
        private TextureFilterType m_ObsoleteParameter6TextureFilterType;
        private TextureFilterType m_ObsoleteParameter7TextureFilterType;
        private RasterImageHeader m_TextureInfo;
        /// <summary>
        /// After construction this holds FillTexture; the caller's action is kept separately in
        /// _innerTextureFillAction.
        /// </summary>
        private Action<TextureHandle> m_TextureFillAction;
        private RasterImageHeader _textureHeader;
        private Action<TextureHandle> _innerTextureFillAction;
        private ushort[] _lut;


        // Constructors

        public SceneModelBmp(SceneModelConfig<Scene2D> config, RasterImageHeader textureHeader, Action<TextureHandle> textureFillAction, TransferFuncLutProvider<uint> modelData)
            : base(config)
        {
            // On any failure the base is disposed with true before the exception is rethrown, so a
            // partly built model still runs the base's dispose logic.
            try
            {
                if (textureHeader.Format != PixelFormats.Bgra32
                    && textureHeader.Format != PixelFormats.Bgr32
                    && textureHeader.Format != PixelFormats.Gray8
                    && textureHeader.Format != PixelFormats.Gray16)
                {
                    throw new Exception("SceneModelBmp requires textures in colorformat Bgra32, Bgr32, Gray8 or Gray16");
                }
                // The extent sizes the rectangle: for a width of 100 and a height of 60, the
                // top-left corner is at (-50, 30), spanning +100 in x and -60 in y.
                var rect = ComputeRenderRectangle(textureHeader.Extent.Width, textureHeader.Extent.Height);
                RenderRectangle = rect;
                TextureInfo = textureHeader;
                this._innerTextureFillAction = textureFillAction;
                TransferFunction = modelData;
                BrightnessShift = 0;
                ContrastFactor = 1;
                Gamma = 1.0;
                // This runs after TextureInfo is set because the LUT setter checks
                // TextureInfo.Format; a null value skips that check.
                LUT = null;
                MinFilter = TextureFilterType.Linear;
                MagFilter = TextureFilterType.Linear;
                MipFilter = TextureFilterType.None;
                // The renderer-facing action is FillTexture, which calls the stored caller action
                // first and then post-processes gray textures.
                TextureFillAction = FillTexture;
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }


        // Properties

        public virtual OrientedRectangle RenderRectangle
        {
            get { return m_RenderRectangle; }
            set { m_RenderRectangle = value; }
        }

        public virtual Scene SceneBase
        {
            get { return Scene; }
        }

        public virtual ITransferFuncLutProvider<uint> TransferFunction
        {
            get { return m_TransferFunction; }
            set { m_TransferFunction = value; }
        }

        public virtual double BrightnessShift
        {
            get { return m_BrightnessShift; }
            set { m_BrightnessShift = value; }
        }

        public virtual double ContrastFactor
        {
            get { return m_ContrastFactor; }
            set { m_ContrastFactor = value; }
        }

        public virtual double Gamma
        {
            get { return m_Gamma; }
            set { m_Gamma = value; }
        }

        /// <summary>Whether the image is drawn inverted (the renderer's part: plain here, see RenderEngineDX).</summary>
        public virtual bool ApplyInversion { get; set; }

        /// <summary>Whether the image is drawn in pseudo colours (the renderer's part: plain here).</summary>
        public virtual bool ApplyPseudoColors { get; set; }

        public virtual Action<QuatatoFilterData> FilterFunction
        {
            get { return m_FilterFunction; }
            set { m_FilterFunction = value; }
        }

        public virtual TextureFilterType MinFilter
        {
            get { return m_ObsoleteParameter5TextureFilterType; }
            set { m_ObsoleteParameter5TextureFilterType = value; }
        }

        public virtual TextureFilterType MagFilter
        {
            get { return m_ObsoleteParameter6TextureFilterType; }
            set { m_ObsoleteParameter6TextureFilterType = value; }
        }

        public virtual TextureFilterType MipFilter
        {
            get { return m_ObsoleteParameter7TextureFilterType; }
            set { m_ObsoleteParameter7TextureFilterType = value; }
        }

        public virtual RasterImageHeader TextureInfo
        {
            get { return m_TextureInfo; }
            set { m_TextureInfo = value; }
        }

        public virtual Action<TextureHandle> TextureFillAction
        {
            get { return m_TextureFillAction; }
            set { m_TextureFillAction = value; }
        }

        /// <summary>
        /// A texture refresh is reported exactly when the base's ForceProjectionImageGeneration
        /// flag is set.
        /// </summary>
        public virtual bool TextureRefreshNeeded
        {
            get { return ForceProjectionImageGeneration; }
        }

        public virtual ushort[] LUT
        {
            get { return _lut; }
            set
            {
                // Null clears the table, after which FillTexture leaves texel values untouched.
                if (value == null)
                {
                    _lut = null; // reset LUT
                }
                else
                {
                    // sanity check this LUT
                    if (TextureInfo.Format != PixelFormats.Gray8 && TextureInfo.Format != PixelFormats.Gray16)
                    {
                        throw new System.InvalidOperationException(
                            "LUT can only be used for 8 bit or 16 bit gray value textures");
                    }
                    // A Gray8 table needs exactly 256 entries, each at most 255, so every result
                    // fits the byte FillTexture writes back; a table holding 300 anywhere is
                    // rejected.
                    if (TextureInfo.Format == PixelFormats.Gray8)
                    {
                        if (value.Length != 0x100)
                        {
                            throw new System.InvalidOperationException("8 bit LUT must contain 256 entries.");
                        }
                        for (int i = 0; i < 256; i++)
                        {
                            if (value[i] > 0xFF)
                            {
                                throw new System.InvalidOperationException(
                                    "8 bit LUT must only contain values < 256");
                            }
                        }
                    }
                    // A Gray16 table needs 65536 entries so any 16-bit texel indexes inside it;
                    // its values need no range check because ushort already fits.
                    if (TextureInfo.Format == PixelFormats.Gray16 && value.Length != 0x10000)
                    {
                        throw new System.InvalidOperationException("16 bit LUT must contain 65536 entries.");
                    }
                    // The array reference is stored, not copied, so later changes to the caller's
                    // array affect the next texture fill.
                    _lut = value;
                }
            }
        }


        // Methods

        protected override void OnActivate()
        {
            // The renderer's priority is looked up by this model's type, and the renderer receives
            // both the scene and this model.
            var renderer = new RendererBmp(
                        Priorities.Renderers[typeof(SceneModelBmp)],
                        Scene,
                        this
                        );
            AddRenderer(renderer);
        }

        /// <summary>
        /// The texture fill action handed to the renderer: the caller's action fills the texture buffer, then a
        /// gray texture goes through the filter function (in place) and the lookup table, when they are set.
        /// Brightness, contrast and gamma are left to the renderer's technique.
        /// </summary>
        private unsafe void FillTexture(TextureHandle handle)
        {
            // The caller's action fills the buffer first; when it is null the buffer is processed
            // as it stands.
            _innerTextureFillAction?.Invoke(handle);

            var format = TextureInfo.Format;
            // Colour formats get neither the filter nor the lookup table.
            if (format != PixelFormats.Gray8 && format != PixelFormats.Gray16)
            {
                return;
            }

            var width = handle.SourceBufferRect.Width;
            var height = handle.SourceBufferRect.Height;
            // The filter works in place on the destination buffer and is told the maximum texel
            // value: 0xFF for Gray8 and 0xFFFF for Gray16.
            FilterFunction?.Invoke(new QuatatoFilterData(handle.DestBuffer, format == PixelFormats.Gray8 ? 0xFFu : 0xFFFFu,
                handle.DestBufferStride, width, height, format));

            // The table is read once into a local, so the whole image uses one table even if LUT
            // is reassigned during the loop.
            var lut = _lut;
            if (lut == null)
            {
                return;
            }

            for (var y = 0; y < height; y++)
            {
                // Each row's address comes from the stride, which can exceed width times pixel
                // size; with a stride of 1024, y = 2 starts 2048 bytes in.
                var row = (byte*)handle.DestBuffer.ToPointer() + y * handle.DestBufferStride;
                for (var x = 0; x < width; x++)
                {
                    if (format == PixelFormats.Gray8)
                    {
                        // Gray8: the byte indexes the 256-entry table and the result is narrowed
                        // back to a byte, which is lossless because the setter kept every entry
                        // below 256.
                        row[x] = (byte)lut[row[x]];
                    }
                    else
                    {
                        ((ushort*)row)[x] = lut[((ushort*)row)[x]];
                    }
                }
            }
        }

        /// <summary>
        /// Builds a rectangle centred on the origin, with P at the top-left corner, U running +x
        /// across the width and V running -y down the height. For 200 by 100: P = (-100, 50, 0), U
        /// = (200, 0, 0) and V = (0, -100, 0), so the opposite corner P+U+V is (100, -50, 0).
        /// </summary>
        private OrientedRectangle ComputeRenderRectangle(double widthInMM, double heightInMM)
        {
            Vector3D xVec = new Vector3D(widthInMM, 0, 0);
            Vector3D yVec = new Vector3D(0, -heightInMM, 0);
            Point3D originCorner = new Point3D(widthInMM * (-0.5), heightInMM * (0.5), 0);
            OrientedRectangle rect = default(OrientedRectangle);
            rect.P = originCorner;
            rect.U = xVec;
            rect.V = yVec;
            return rect;
        }


    }
}
