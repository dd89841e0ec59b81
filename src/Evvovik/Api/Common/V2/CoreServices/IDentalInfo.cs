namespace Evvovik.Api.Common.V2.CoreServices
{
  public interface IDentalInfo
  {
    bool IsDentalChartFdi { get; }
    bool IsDentalChartAda { get; }
  }
}
