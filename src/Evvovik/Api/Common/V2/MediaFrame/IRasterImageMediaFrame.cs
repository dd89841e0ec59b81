using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
  public interface IRasterImageMediaFrame : IMediaFrame
  {
    /// <summary>
    /// <para>A <see cref="IRasterImageContainer"/> that this frame is representing.</para>
    /// </summary>
    IRasterImageContainer RasterImage { get; }
  }
}
