/*
 * Guids found by VolumeTreeGuidUtils in one volume's tree; each is null when no such model exists,
 * except VolumeGuid.
 */
using System;

namespace Evvovik.MediaImExport.GenericImExport
{
    public class VolumeTreeGuids
    {
        public Guid? RootScanGuid { get; set; }
        public Guid? VolumeScanGuid { get; set; }
        public Guid? VolumeGuid { get; set; }
        public Guid? FsScanGuid { get; set; }
        public Guid? SurfaceGuid { get; set; }
        public Guid? MeshGuid { get; set; }
        public Guid? TextureSequenceGuid { get; set; }
    }
}
