/*
 * Mutable description of a pixel buffer. Nothing here checks that the byte array matches the
 * width, height and bits per pixel.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public class Texture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int BitsPerPixel { get; set; }
        public PixelColorFormat ColorFormat { get; set; }
        public TextureOrientation Orientation { get; set; }
        public byte[] Pixel { get; set; }
    }
}
