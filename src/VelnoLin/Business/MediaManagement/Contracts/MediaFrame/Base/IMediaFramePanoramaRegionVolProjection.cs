/*
 * Exposes a volume with its panorama regions: read-only effective and default regions, a settable
 * custom region, and change notification through INotifyPropertyChanged.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    public interface IMediaFramePanoramaRegionVolProjection : INotifyPropertyChanged
    {
        PanoramaRegion EffectivePanoramaRegion { get; }
        PanoramaRegion CustomPanoramaRegion { get; set; }
        PanoramaRegion DefaultPanoramaRegion { get; }

        IVolumeModel Volume { get; }
    }
}
