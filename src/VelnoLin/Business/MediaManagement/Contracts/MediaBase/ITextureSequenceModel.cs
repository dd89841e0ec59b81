using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Contract for a texture sequence model.
    /// </summary>
    public interface ITextureSequenceModel : IMediaBaseModel
    {
        /// <summary>
        /// Gets the width.
        /// </summary>
        int Width { get; }
        /// <summary>
        /// Gets the height.
        /// </summary>
        int Height { get; }
        /// <summary>
        /// Gets the bits per pixel.
        /// </summary>
        int BitsPerPixel { get; }
        /// <summary>
        /// Gets the color format.
        /// </summary>
        Tools.Extensions.Media.PixelColorFormat ColorFormat { get; }
        /// <summary>
        /// Gets the texture orientation.
        /// </summary>
        Tools.Extensions.Media.TextureOrientation Orientation { get; }
        /// <summary>
        /// Gets the texture.
        /// </summary>
        Texture Texture { get; }

        /// <summary>
        /// Imports the specified texture.
        /// </summary>
        void Import(Texture texture);
    }
}
