using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Supports transformation of the raster offset for relative-layering w/ background raster.
    /// </summary>
    public sealed class RasterImageCompositorData {   
        /// <summary>
        /// Values are stored exactly as passed; nothing here checks that the blend size fits the
        /// pixel buffer or that the offset keeps the blend inside the background.
        /// </summary>
        public RasterImageCompositorData(byte[] blendPixels, int offsetX, int offsetY, int blendWidth, int blendHeight, bool applyTransparency, byte transparentGray) {
            {
                BlendPixels = blendPixels;
                OffsetX = offsetX;
                OffsetY = offsetY;
                BlendWidth = blendWidth;
                BlendHeight = blendHeight;
                ApplyTransparency = applyTransparency;
                TransparentGray = transparentGray;
            }
        }

        /// <summary>
        /// Blend data with the default transparency: pixels of the <see cref="DefaultTransparentGray"/> are left out.
        /// </summary>
        public RasterImageCompositorData(byte[] blendPixels, int offsetX, int offsetY, int blendWidth, int blendHeight)
            : this(blendPixels, offsetX, offsetY, blendWidth, blendHeight, DefaultApplyTransparency, DefaultTransparentGray) {
        }

        /// <summary>
        /// Transparency is on by default, so callers that take the defaults will treat pixels
        /// matching the default gray as see-through.
        /// </summary>
        public static bool DefaultApplyTransparency { get; } = true;

        /// <summary>
        /// A gray level of 0 means pure black pixels in the blend image are the ones treated as
        /// transparent.
        /// </summary>
        public static byte DefaultTransparentGray { get; } = 0; // black

        public byte[] BlendPixels { get; }

        public int OffsetX { get; }

        public int OffsetY { get; }

        public int BlendWidth { get; }

        public int BlendHeight { get; }

        public bool ApplyTransparency { get; }

        public byte TransparentGray { get; }
    }
}
