/*
 * Bundles the volume-specific parts of an acquisition: spatial data, material data, a head pose
 * and named panorama regions. All are fixed at construction through readonly fields and exposed
 * only through getters. For omitted arguments, the constructor fills in an empty list, an empty
 * dictionary and Pose3D.Neutral.
 */
namespace VelnoLin.Business.MediaManagement.Acquisition
{
    using System.Collections.Generic;
    using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Tools.Types;

    public class VolumeSpecificAcquisitionInfo : IVolumeSpecificAcquisitionInfo
    {
        private readonly ISpatialInformation spatialInformation;
        private readonly ISimpleMaterialInformation simpleMaterialInformation;
        private readonly List<IMaterialInformation> materialInformation;
        private readonly Dictionary<string, PanoramaRegion> namedPanoramaRegions;
        private readonly Pose3D headPose;

        public VolumeSpecificAcquisitionInfo(ISpatialInformation spatialInformation, ISimpleMaterialInformation simpleMaterialInformation = null, List<IMaterialInformation> materialInformation = null, Pose3D headPose = null, Dictionary<string, PanoramaRegion> namedPanoramaRegions = null)
        {
            this.spatialInformation = spatialInformation;
            this.simpleMaterialInformation = simpleMaterialInformation;
            // A list or dictionary that is passed in is kept by reference, not copied. The caller
            // and readers of MaterialInformation or NamedPanoramaRegions therefore share the same
            // instance and can change its contents. Only spatialInformation and
            // simpleMaterialInformation can remain null.
            this.materialInformation = materialInformation ?? new List<IMaterialInformation>();
            this.namedPanoramaRegions = namedPanoramaRegions ?? new Dictionary<string, PanoramaRegion>();
            this.headPose = headPose ?? Pose3D.Neutral;
        }

        public ISpatialInformation SpatialInformation
        {
            get { return this.spatialInformation; }
        }

        public ISimpleMaterialInformation SimpleMaterialInformation
        {
            get { return this.simpleMaterialInformation; }
        }

        public List<IMaterialInformation> MaterialInformation
        {
            get { return this.materialInformation; }
        }

        public Dictionary<string, PanoramaRegion> NamedPanoramaRegions
        {
            get { return this.namedPanoramaRegions; }
        }

        public Pose3D HeadPose
        {
            get { return this.headPose; }
        }
    }
}
