/*
 * Two flags reporting which dental chart notation the settings select.
 */
namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface IDentalInfo
  {
    bool IsDentalChartFdi { get; }
    bool IsDentalChartAda { get; }
  }
}
