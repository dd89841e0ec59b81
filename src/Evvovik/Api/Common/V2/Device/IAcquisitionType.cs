namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// Pairs a primary and a secondary category. Each enum has Empty and Anything values that can
  /// serve as wildcards.
  /// </summary>
  public interface IAcquisitionType
  {
    PrimaryAcquisitionType PrimaryAcquisitionType { get; }

    SecondaryAcquisitionType SecondaryAcquisitionType { get; }
  }
}
