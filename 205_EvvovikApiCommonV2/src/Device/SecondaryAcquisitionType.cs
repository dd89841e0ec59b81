namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// The region or program of an acquisition, or Extraoral for any extraoral take when a device is
  /// asked about extraoral X-ray in general; Unknown when the take type names none of them.
  /// </summary>
  public enum SecondaryAcquisitionType
  {
    Unknown,
    LimitedFree,
    Selection,
    Tooth,
    TMJFree,
    TMJPA,
    Trajectory,
    Cephalostat,
    Extraoral
  }
}
