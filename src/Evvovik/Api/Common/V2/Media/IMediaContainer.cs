namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// A media together with the media it belongs to; the derived containers say which kind.
  /// </summary>
  public interface IMediaContainer
  {
  }
}
