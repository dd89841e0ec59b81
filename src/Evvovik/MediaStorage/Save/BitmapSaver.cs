/*
 * Encodes a 24-bit texture from a texture sequence model as a JPEG image in memory, using
 * FreeImage.
 */
using System.IO;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.MediaStorage.Save
{
    public class BitmapSaver : IMediaBaseModelSaver
    {
        public BitmapSaver()
        {
            // Fails at construction when the FreeImage library cannot be loaded, so Save never
            // runs without it.
            if (!FreeImage.IsAvailable())
                throw new FenterixMissingFileException("FreeImage is not available");
        }

        public string SupportedFileType
        {
            get { return "XG.Texture"; }
        }

        public Stream Save(IMediaBaseModel model)
        {
            Assertion.NotNull(model, () => model);
            var m = model.AssertType<ITextureSequenceModel>("Model must be a texture sequence");

            if (m.BitsPerPixel != 24)
                throw new FenterixNotSupportedException("Only 24 BitsPerPixel are supported");

            // Stride is width times bytes per pixel, so 640 pixels at 24 bits give 1920 bytes; no
            // physical pixel size is set.
            var rasterImageHeader = new RasterImageHeader(m.Texture.Width, m.Texture.Height, m.Texture.ColorFormat.ToPixelFormat(), null, 
                null, m.Texture.Width * (m.Texture.BitsPerPixel / 8));

            var img = FreeImageWriter.SetRasterImageDataAndHeader(m.Texture.Pixel, rasterImageHeader);
            var output = new MemoryStream();
            img.Save(output, FREE_IMAGE_FORMAT.FIF_JPEG);
            img.Dispose();

            // Rewound so the caller, which owns the stream, reads the JPEG from its start.
            output.Position = 0;
            return output;
        }
    }
}
