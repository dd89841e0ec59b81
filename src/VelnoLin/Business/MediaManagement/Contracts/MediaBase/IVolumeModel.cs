using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Volume media with a 3D transformation and lazily loaded voxel data.
    /// </summary>
    public interface IVolumeModel : IMediaBaseModel, ITransformationCapability
    {
        RasterGeometryInfo RasterGeometryInfo { get; }

        /// <summary>
        /// Gets the size of the volume's raster element in voxel.
        /// Voxels per axis are scaled according to the current <see cref="RasterGeometryInfo"/> configuration.
        /// </summary>
        PixelVector VolumeDataVoxelCount { get; }

        // background info: both the patient model AND the model of individual media need to know how to
        //                  persist the state they store of "alignment" (input to an AnyTomo reconstruction)
        //                  and "reconstruction" (output of AT reconstruction)

        // ALIGNMENT is a user stage after an reconstruction has been performed and describes interactions the
        //           user can perform after the reconstruction 

        // Retrieve the current alignment state from a SidexisSliceGeneratorModel; several transformations are being concatenated
        // to obtain ONE net transformation to be applied to a media. For this reason there is also an undo function for
        // individual aligment steps
        Matrix3D AlignmentMatrix { get; }

        /// <summary>
        /// Lets callers tell a volume with stored data apart from one still awaiting acquisition.
        /// </summary>
        bool HasPersistedData { get; }

        /// <summary>
        /// Gets whether or not the volume is a Timeline Reconstruction.
        /// </summary>
        bool IsTimelineVolume { get; }

        /// <summary>
        /// Gets whether or not the image data of the volume (data transition object) is in memory.
        /// </summary>
        bool IsVolumeDataLoaded { get; }

        /// <summary>
        /// Assigns a volume pointer, which can await the acquisition of media data.
        /// </summary>
        void AttachVolume(IVolumeSource volumeProvider);

        /// <summary>
        /// Loads backup data/Timeline Volumes.
        /// </summary>
        void LoadBackupData();
    }
}
