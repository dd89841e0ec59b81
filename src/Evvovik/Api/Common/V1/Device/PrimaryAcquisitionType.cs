/*
 * Top-level acquisition categories: Empty and Anything alongside XRay and Other.
 */
namespace Evvovik.Api.Common.V1.Device
{
  public enum PrimaryAcquisitionType
  {
    Empty,
    Anything,
    XRay,
    Other
  }
}
