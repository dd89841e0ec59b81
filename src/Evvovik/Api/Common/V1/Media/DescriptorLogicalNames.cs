/*
 * Well-known media descriptor logical names for panorama, ceph and volume X-ray media, written as
 * dotted strings.
 */
namespace Evvovik.Api.Common.V1.Media
{
  public static class DescriptorLogicalNames
  {
    public static readonly string XRay2D_Extraoral_Panorama = "XRay2D.Extraoral.Panorama";
    public static readonly string XRay2D_Extraoral_Ceph = "XRay2D.Extraoral.Ceph";
    public static readonly string XRay3D_Volume = "XRay3D.Volume";
  }
}
