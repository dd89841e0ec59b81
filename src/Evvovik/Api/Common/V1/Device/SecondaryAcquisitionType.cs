/*
 * Finer acquisition kinds such as panorama, ceph, intraoral and volume, plus Empty and Anything.
 */
namespace Evvovik.Api.Common.V1.Device
{
  public enum SecondaryAcquisitionType
  {
    Empty,
    Anything,
    ExtraoralPanorama,
    ExtraoralCeph,
    ExtraoralSagital,
    Intraoral,
    Volume,
    Other
  }
}
