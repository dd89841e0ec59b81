namespace Evvovik.Api.Common.V1.MediaUi
{
  /// <summary>
  /// A frame open in a workspace; the derived frames say what it shows.
  /// </summary>
  public interface IMediaFrame
  {
  }
}
