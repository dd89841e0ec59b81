using System.Windows.Media.Imaging;
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Rendering
{
  public interface IMediaFrameRenderer
  {
    BitmapSource RenderMediaFrame(MediaFrameSnapshot frame);

    /// <summary>
    /// A null flag leaves that kind of annotation as the renderer shows it by default.
    /// </summary>
    BitmapSource RenderMediaFrame(MediaFrameSnapshot frame, bool? renderPositionGuideAnnotations, bool? renderUserDefinedAnnotations);
  }
}
