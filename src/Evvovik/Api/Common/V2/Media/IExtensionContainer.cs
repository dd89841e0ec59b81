namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// An extension media and the media it extends.
  /// </summary>
  public interface IExtensionContainer : IMediaContainer
  {
    IExtensionMediaSummary MediaSummary { get; }
    IMediaSummary Anchor { get; }
  }
}
