using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.MediaUi
{
  public interface IRasterImageMediaFrame : IMediaFrame
  {
    /// <summary>
    /// <para>A <see cref="IRasterImageContainer"/> that this frame is representing.</para>
    /// </summary>
    IRasterImageContainer RasterImage { get; }
  }
}
