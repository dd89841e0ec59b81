namespace Evvovik.Api.Common.V2.MediaFrame
{
  /// <summary>
  /// A frame of a kind the API does not describe.
  /// </summary>
  public interface IUnknownMediaFrame : IMediaFrame
  {
  }
}
