/*
 * Holds an image stream together with a WPF bitmap decoder created from it, so callers get both
 * the decoded frames and the raw bytes.
 */
namespace WELVEZA.Business ;
using System.IO;
using System.Windows.Media.Imaging;
public class ExportableImage {
  private readonly BitmapDecoder _bitmapDecoder;
  private readonly Stream _imageData;
  public ExportableImage(Stream imageData) {
    _bitmapDecoder = BitmapDecoder.Create(imageData, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
    // Creating the decoder reads the stream, so rewinding lets ImageData be read from its first
    // byte; the stream must be seekable.
    imageData.Position = 0L;
    _imageData = imageData;
  }
  public BitmapDecoder BitmapDecoder {
    get {
      return _bitmapDecoder;
    }
  }
  public Stream ImageData {
    get {
      return _imageData;
    }
  }
}
