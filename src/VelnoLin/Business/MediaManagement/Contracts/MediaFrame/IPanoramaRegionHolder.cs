/*
 * Gives read access to the effective panorama region and read-write access to the custom one.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IPanoramaRegionHolder
    {
        PanoramaRegion EffectivePanoramaRegion { get; }
        PanoramaRegion CustomPanoramaRegion { get; set; }
    }
}
