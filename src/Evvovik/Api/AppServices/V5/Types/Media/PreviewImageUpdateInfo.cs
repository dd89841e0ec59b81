namespace Evvovik.Api.AppServices.V5.Types.Media
{
    /// <summary>
    /// A new preview image of a scan as raw pixels: Stride bytes a row, Height rows, in PixelFormat.
    /// </summary>
    public class PreviewImageUpdateInfo
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public double DpiX { get; set; }

        public double DpiY { get; set; }

        public PixelFormat PixelFormat { get; set; }

        public byte[] PreviewImage { get; set; }

        public int Stride { get; set; }
    }
}
