/*
 * Snapshot of a volume header's voxel counts, voxel sizes and bit depths. The values are copied
 * once at construction, so later changes to that header are not reflected here.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public class VolumeHeaderInfo
    {
        /// <summary>
        /// The header is dereferenced directly, so it must not be null.
        /// </summary>
        internal VolumeHeaderInfo(VolumeHeader fenterixVolumeHeader)
        {
            VoxelCountX = fenterixVolumeHeader.VoxelCountX;
            VoxelCountY = fenterixVolumeHeader.VoxelCountY;
            VoxelCountZ = fenterixVolumeHeader.VoxelCountZ;
            VoxelSizeX = fenterixVolumeHeader.VoxelSizeX;
            VoxelSizeY = fenterixVolumeHeader.VoxelSizeY;
            VoxelSizeZ = fenterixVolumeHeader.VoxelSizeZ;
            BitsPerVoxel = fenterixVolumeHeader.BitsPerVoxel;
            DataBitsPerVoxel = fenterixVolumeHeader.DataBitsPerVoxel;
        }

        public int VoxelCountX { get; private set; }

        public int VoxelCountY { get; private set; }

        public int VoxelCountZ { get; private set; }

        public double VoxelSizeX { get; private set; }

        public double VoxelSizeY { get; private set; }

        public double VoxelSizeZ { get; private set; }

        public int BitsPerVoxel { get; private set; }

        public int DataBitsPerVoxel { get; private set; }

        /// <summary>
        /// Rounds bits up to whole bytes, so 12 bits gives (12 + 7) / 8 = 2, 16 bits gives 2, and
        /// 17 bits gives 3.
        /// </summary>
        public int BytesPerVoxel => (BitsPerVoxel + 7) / 8;
    }
}
