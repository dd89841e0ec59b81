namespace Evvovik.Api.Common.V2.MediaFrame
{
  /// <summary>
  /// A frame open in a workspace; the derived frames say what it shows.
  /// </summary>
  public interface IMediaFrame
  {
  }
}
