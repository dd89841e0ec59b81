using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Contract for a volume model.
    /// </summary>
    public interface IVolumeModel : IMediaBaseModel
    {
        /// <summary>
        /// Gets the header.
        /// </summary>
        VolumeHeader? Header { get; }
        /// <summary>
        /// Gets the chunk count.
        /// </summary>
        int ChunkCount { get; }
        /// <summary>
        /// The number of voxels along the x-coordinate.
        /// </summary>
        int VoxelCountX { get; }
        /// <summary>
        /// The number of voxels along the y-coordinate.
        /// </summary>
        int VoxelCountY { get; }
        /// <summary>
        /// The number of voxels along the z-coordinate.
        /// </summary>
        int VoxelCountZ { get; }
        /// <summary>
        /// Checks whether the volume is obtained from an Axeos scanner.
        /// </summary>
        bool IsAxeosVolume { get; }
        /// <summary>
        /// Gets the material information list.
        /// </summary>
        IList<IMaterialInformation> MaterialInformation { get; }
        /// <summary>
        /// The volume voxel size in mm along the x-coordinate.
        /// </summary>
        double VoxelSizeX { get; }
        /// <summary>
        /// The volume voxel size in mm along the y-coordinate.
        /// </summary>
        double VoxelSizeY { get; }
        /// <summary>
        /// The volume voxel size in mm along the z-coordinate.
        /// </summary>
        double VoxelSizeZ { get; }
        /// <summary>
        /// The box spanned by the volume voxels.
        /// </summary>
        Rect3D Extent { get; }
        /// <summary>
        /// The number of bits used to store each voxel value.
        /// </summary>
        int BitsPerVoxel { get; }
        /// <summary>
        /// The number of bits effectively used to store each voxel value, i.e., the selected bits.
        /// </summary>
        int DataBitsPerVoxel { get; }
        /// <summary>
        /// Gets or sets the panorama curve.
        /// </summary>
        PanoramaRegion PanoramaCurve { get; set; }
        /// <summary>
        /// The number of bytes used per voxel.
        /// </summary>
        int BytesPerVoxel { get; }
        /// <summary>
        /// Defines the relative pose between the device and the volume in device coordinates.
        /// </summary>
        ValueWithFallback<Pose3D> VolumePoseRelativeToDevice { get; }
        /// <summary>
        /// Defines the relative pose between the device and the patient in device coordinates.
        /// </summary>
        Pose3D PatientPoseRelativeToDevice { get; set; }
        /// <summary>
        /// Gets or sets the effective grayscale adjustment.
        /// </summary>
        GrayscaleAdjustment EffectiveGrayscaleAdjustment { get; set; }

        /// <summary>
        /// Pin the underlying buffers in memory.
        /// </summary>
        void Pin();

        /// <summary>
        /// Unpin the underlying buffers in memory.
        /// </summary>
        void Unpin();

        /// <summary>
        /// Returns a pointer to the specified chunk.
        /// </summary>
        IntPtr GetChunkPointer(int chunkIndex);

        /// <summary>
        /// Returns a managed buffer with a copy of the specified chunk.
        /// </summary>
        byte[] GetChunkBuffer(int chunkIndex);

        /// <summary>
        /// Returns managed buffers with copies of the chunks.
        /// </summary>
        byte[][] GetChunkBuffers();
        /// <summary>
        /// Returns a pointer to an array of pointers to the rows in the volume.
        /// </summary>
        IntPtr[] GetVolumeSlices();

        /// <summary>
        /// Imports the specified volume.
        /// </summary>
        /// <param name="volumeHeader">The volume header.</param>
        /// <param name="data">An in-memory byte array with the volume data.</param>
        /// <param name="isImport">A nullable flag to indicate this function is called from a Import step, 
        /// where true indicates an import operation is executed, false indicates a template operation is executed, 
        /// otherwise the operation is unclear.</param>
        /// <param name="precomputedhash">Precomputed hash of the volume data. If specified, this function does not calculate the hash itself.
        /// Values like the zero-MD5-hash (i.e. "00000000000000000000000000000000") are valid.
        /// </param>
        void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool? isImport = null, string precomputedhash = default);

        /// <summary>
        /// Loads the specified <paramref name="data"/>.
        /// </summary>
        void Load(IAcquisitionInfoSource acquisitionInfoSource, Stream data);

        /// <summary>
        /// Migrates the specified volume data.
        /// </summary>
        /// <param name="volumeHeader">The volume header.</param>
        /// <param name="volumeStream">The stream containing the volume binary data.</param>
        void Migrate(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream);
    }
}
