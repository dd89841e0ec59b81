/*
 * Minimal descriptor view that exposes only its logical name.
 */
namespace Evvovik.Api.Common.V1.Media
{
  public interface IMediaDescriptorSummary
  {
    string LogicalName { get; }
  }
}
