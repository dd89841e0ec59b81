namespace Evvovik.Api.Common.V2.Media
{
  public interface IMediaDescriptorSummary
  {
    string LogicalName { get; }
  }
}
