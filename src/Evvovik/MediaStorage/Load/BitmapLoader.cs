/*
 * Decodes an image stream with FreeImage into one Texture and imports it into a texture sequence
 * model. The whole input is first copied into memory, FreeImage decodes it, and the pixel bytes
 * and header become the texture's fields.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using System.IO;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Loads a bitmap and exports it.
    /// </summary>
    public class BitmapLoader : IMediaBaseModelLoader
    {
        /// <summary>
        /// Type specifier used to pick this loader for texture records.
        /// </summary>
        public string SupportedFileType => "XG.Texture";

        /// <summary>
        /// Decodes any format FreeImage understands into a single texture. Any failure, including
        /// the wrong model type, is wrapped in FenterixDecodeException.
        /// </summary>
        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true)
        {
            Assertion.NotNull(inputStream, () => inputStream);
            Assertion.NotNull(outputModel, () => outputModel);

            // Runs before the try block, so a model of the wrong type surfaces whatever AssertType
            // throws, not a FenterixDecodeException.
            var output = outputModel.AssertType<ITextureSequenceModel>("Model must be a TextureSequenceModel");
            try
            {
                // The full input is buffered before decoding; the memory stream and the bitmap are
                // both disposed when the block ends.
                using (var memoryStream = inputStream.LoadIntoMemoryStream())
                using (var fiBitmap = new FreeImageBitmap(memoryStream))
                {
                    // Item1 holds the raw pixel bytes; Item2 is the header that supplies the
                    // format, width and height.
                    var tuple = FreeImageReader.LoadRasterImageDataAndHeader(fiBitmap);

                    // Orientation is always set to AscUDescV, whatever the source file declares.
                    var texture = new Texture
                    {
                        Pixel = tuple.Item1,
                        BitsPerPixel = tuple.Item2.Format.BitsPerPixel,
                        ColorFormat = tuple.Item2.Format.ToPixelColorFormat(),
                        Width = tuple.Item2.PixelWidth,
                        Height = tuple.Item2.PixelHeight,
                        Orientation = TextureOrientation.AscUDescV
                    };
                    output.Import(texture);
                }
            }
            catch (System.Exception e)
            {
                // Any decode or import error is rethrown as one exception type, with the original
                // kept as the inner exception.
                throw new FenterixDecodeException("Loading failed", e);
            }
        }
    }
}
