namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// The kind of image an acquisition makes; Unknown when the take type names none of them.
  /// </summary>
  public enum PrimaryAcquisitionType
  {
    Unknown,
    Projection,
    Slice,
    Panorex
  }
}
