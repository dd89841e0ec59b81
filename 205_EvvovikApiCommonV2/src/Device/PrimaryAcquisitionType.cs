namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// The kind of image an acquisition makes, or XRay for any X-ray take when a device is asked
  /// about X-ray in general; Unknown when the take type names none of them.
  /// </summary>
  public enum PrimaryAcquisitionType
  {
    Unknown,
    Projection,
    Slice,
    Panorex,
    XRay
  }
}
