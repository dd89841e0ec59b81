namespace Evvovik.Api.Common.V2.Media
{
  public interface IExtensionMediaSummary : IMediaSummary
  {
  }
}
