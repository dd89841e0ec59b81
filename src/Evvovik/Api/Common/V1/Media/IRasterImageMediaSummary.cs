/*
 * Media summary whose Load returns the pixel-level RasterImage.
 */
namespace Evvovik.Api.Common.V1.Media
{
  public interface IRasterImageMediaSummary : IMediaSummary
  {
    RasterImage Load();
  }
}
