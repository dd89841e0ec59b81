namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Size of a volume in voxels, the voxel size and the bits per voxel (stored and used).
    /// </summary>
    public class VolumeHeader
    {
        public int VoxelCountX { get; set; }

        public int VoxelCountY { get; set; }

        public int VoxelCountZ { get; set; }

        public double VoxelSizeX { get; set; }

        public double VoxelSizeY { get; set; }

        public double VoxelSizeZ { get; set; }

        public int BitsPerVoxel { get; set; }

        public int DataBitsPerVoxel { get; set; }
    }
}
