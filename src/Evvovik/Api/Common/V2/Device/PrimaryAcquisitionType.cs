namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// The kind of an acquisition, as the classic take type names it; Empty when it names none.
  /// </summary>
  public enum PrimaryAcquisitionType
  {
    Empty,
    Anything,
    XRay,
    Other
  }
}
