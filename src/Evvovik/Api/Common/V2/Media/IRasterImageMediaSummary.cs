namespace Evvovik.Api.Common.V2.Media
{
  public interface IRasterImageMediaSummary : IMediaSummary
  {
    RasterImage Load();
  }
}
